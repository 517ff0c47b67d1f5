using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists applicable forms as multiple-choice rows; required forms cannot be changed.
	/// </summary>
	public class SelectableFormAdapter : ArrayAdapter<ApplicableForm>
	{
	    private LayoutInflater inflater;

        /// <summary>
        /// Resource 0 is passed because GetView inflates its own row layout.
        /// </summary>
        public SelectableFormAdapter(Context context, IList<ApplicableForm> list) : base(context, 0, list)
	    {
            inflater = LayoutInflater.From(context);
	    }

	    public override bool IsEnabled (int position)
	    {
            // Required forms are disabled so they cannot be clicked or toggled.
            return !GetItem(position).Required;
	    }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // The built-in multiple-choice layout's root is a CheckedTextView, which the cast
                // below relies on.
                convertView = inflater.Inflate(Android.Resource.Layout.SimpleListItemMultipleChoice, parent, false);
            }

            var view = (CheckedTextView)convertView;
            var item = GetItem(position);

            view.Enabled = !item.Required;
            view.Text = item.Form.Name;
            view.Checked = item.Selected;

            return view;
        }
    }
}
