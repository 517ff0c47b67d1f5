using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;

namespace SyraRix.Utils
{
	public class PolicyStatusSpinnerAdapter : BaseAdapter
	{
		readonly List<PolicyStatus> _policyStatuses;
		readonly Context _context;

		public PolicyStatusSpinnerAdapter(List<PolicyStatus> policyStatuses, Context context)
		{
			_policyStatuses = policyStatuses;
			_context = context;
		}

		/// <summary>
		/// Returns the position itself, boxed; use GetItemAtPosition for the PolicyStatus.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Index 0 is white, 1 to 4 map to red, yellow, green and blue, and 5 to 8 repeat that
		/// cycle. Anything else is white. The colour follows the list position, not the status.
		/// </summary>
		int GetImageResourceIdFor(int index)
		{
			if (index == 0) { return Resource.Drawable.status_white; }
			if (index == 1 || index == 5) { return Resource.Drawable.status_red; }
			if (index == 2 || index == 6) { return Resource.Drawable.status_yellow; }
			if (index == 3 || index == 7) { return Resource.Drawable.status_green; }
			if (index == 4 || index == 8) { return Resource.Drawable.status_blue; }

			return Resource.Drawable.status_white;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var ps = _policyStatuses[position];
			// A recycled view that is not a LinearLayout yields null, which is returned as is.
			var view = (convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.policy_status_spinner_item, parent, false)) as LinearLayout;

			if (view != null)
			{
				var imgStatus = view.FindViewById(Resource.Id.policy_status_spinner_item_image) as ImageView;
				var txtStatus = view.FindViewById(Resource.Id.policy_status_spinner_item_text) as TextView;

				if (imgStatus != null)
				{
					imgStatus.SetImageResource(GetImageResourceIdFor(position));
				}

				if (txtStatus != null)
				{
					txtStatus.Text = ps.StatusText;
				}
			}

			return view;
		}

		public override int Count { get { return _policyStatuses.Count; } }

		public PolicyStatus GetItemAtPosition(int position)
		{
			return _policyStatuses[position];

		}
	}
}
