using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Shows each insured person in the shared text row layout, using the adapter's default string
	/// conversion.
	/// </summary>
	class CalculatorInsuredListAdapter: ArrayAdapter<Person>
	{
		public CalculatorInsuredListAdapter(Context context, IList<Person> items):base(context, Resource.Layout.listview_text_row, items)
		{}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			return base.GetView(position, convertView, parent);
		}
	}
}
