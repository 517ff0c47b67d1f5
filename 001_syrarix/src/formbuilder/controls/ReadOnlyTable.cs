/*
 * Shows a JSON array of rows, each an array of cell values, as a non-editable TableLayout with
 * optional header styling. AsJson hands back the same data that was imported.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Json;
using Android.Content;

namespace formbuilder.controls
{
	public class ReadOnlyTable : IControl
	{
		public event EventHandler DataEntered;
		private JsonValue _configuration;
		private JsonValue _data;

		private bool rowHeaders;
		private bool columnHeaders;

		private TableLayout view;

		public ReadOnlyTable (Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

		public override void Configure(JsonValue jsonConfiguration)
		{
			base.Configure(jsonConfiguration);

			var id = (string)jsonConfiguration.Get("id", "");
			if (!string.IsNullOrWhiteSpace(id))
			{
				Tag = id;
			}
			_configuration = jsonConfiguration;
			// The table view is looked up here, not in OnFinishInflate, so Configure must run
			// before Import.
			view = FindViewById<TableLayout>(Resource.Id.form_control_tableRO_table);

			rowHeaders = (bool)jsonConfiguration.Get("rowHeaders", false);
			columnHeaders = (bool)jsonConfiguration.Get("columnHeaders", false);
		}

		public override void Import(JsonValue data)
		{
			_data = data;
			view.RemoveAllViews();
			// Null data empties the table and is stored as is. AsJson then replaces it with an
			// empty array.
			if (data == null) {
				return;
			}
			for (var j = 0; j < data.Count; j++)
			{
				var row = LayoutInflater.From(Context).Inflate(Resource.Layout.form_control_table_row, this, false).As<TableRow>();
				var i = 0;
				foreach (JsonValue jsonValue in data[j])
				{
					var view1 = new TextView(Context);
					var constraintLayout = (string)jsonValue;
					row.AddView(view1);
					view1.Text = constraintLayout;
					var padding = (int) Resources.GetDimension(Resource.Dimension.form_control_padding);
					view1.SetPadding(padding, padding, padding, padding);
					// rowHeaders styles the whole first row, and columnHeaders styles the first
					// cell of every row. With rowHeaders alone on a 2×2 table, the top two cells
					// get ROHeader and the bottom two get ROData.
					if ((j == 0 && rowHeaders) || (i == 0 && columnHeaders))
					{
						view1.SetTextAppearance(Context, Resource.Style.ROHeader);
					}
					else
					{
						view1.SetTextAppearance(Context, Resource.Style.ROData);
					}

				    i++;
				}

				view.AddView(row);
			}
		}

        public override JsonValue AsJson()
		{
			// The empty array is kept in _data, so later calls return the same object.
			_data = _data ?? new JsonArray();
			return _data;
		}
	}
}
