using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SyraRix.ViewModels;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists reconciliation statistics as label and value rows.
	/// </summary>
	public class StatisticsListAdapter : ArrayAdapter<ReconViewModel.Statistic>
	{
		public StatisticsListAdapter (Context context, int resource, int textViewResourceId, IList<ReconViewModel.Statistic> items)
			: base (context, resource, textViewResourceId, items)
		{
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView (position, convertView, parent);

			var item = GetItem (position);

			if (item != null) {

				// Only the statistic named exactly "Cash Total" gets the highlighted box
				// background.
				if (item.Name.Equals ("Cash Total")) {
					view.FindViewById<TableRow> (Resource.Id.trBackground).SetBackgroundResource (Resource.Drawable.background_drawable_total_box);
				} else {
					// Other rows are reset to white so that recycled rows do not keep the total
					// highlight.
					view.FindViewById<TableRow> (Resource.Id.trBackground).SetBackgroundColor (Color.White);
				}

				view.FindViewById<TextView> (Resource.Id.txtStatLabel).Text = item.Name;
				view.FindViewById<TextView> (Resource.Id.txtStatValue).Text = item.Value;

			}
			
			return view;
		}
	}
}
