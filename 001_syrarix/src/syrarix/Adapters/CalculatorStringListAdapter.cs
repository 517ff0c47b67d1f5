using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;
using SyraRix;

namespace SyraRix.Adapters
{
    /// <summary>
    /// Shows each string in the shared text row layout. GetView only passes the call on to the base
    /// adapter.
    /// </summary>
    class CalculatorStringListAdapter: ArrayAdapter<string>
	{
		public CalculatorStringListAdapter(Context context, IList<string> items):base (context, Resource.Layout.listview_text_row, items)
		{}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			return base.GetView(position, convertView, parent);
		}
	}
}
