using Android.Content;
using Android.Views;

namespace formbuilder.adapters
{
    /// <summary>
    /// Adapter whose items are the row views themselves.
    /// </summary>
    public class ControlListAdapter :
        Android.Widget.ArrayAdapter<View>
    {
        public ControlListAdapter(Context context) :
            base(context, 0, new System.Collections.Generic.List<View>()) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored; the stored view is returned as the row.
            return GetItem(position);
        }
    }
}
