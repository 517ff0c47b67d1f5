using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;


namespace formbuilder.controls
{
    /// <summary>
    /// Adapter that shows each item's Label in both the closed spinner and its open list; the Value
    /// is never displayed.
    /// </summary>
    public class DropdownAdapter : ArrayAdapter<DropdownItem>
    {
        public DropdownAdapter(Context context, IList<DropdownItem> items) : base(context, Resource.Layout.dropdown_list_item, items) { }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);
            // The base adapter would show the item's ToString(), so the text is replaced with the
            // Label after the row is built.
            view.As<TextView>().Text = GetItem(position).Label;
            return view;
        }

        public override View GetDropDownView (int position, View convertView, ViewGroup parent)
        {
            View view = base.GetDropDownView(position, convertView, parent);
            view.As<TextView>().Text = GetItem(position).Label;
            return view;
        }
    }
}
