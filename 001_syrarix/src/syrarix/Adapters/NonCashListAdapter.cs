using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;
using IxbeRo.Domain;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists non-cash payment details; the layout and text view ids come from the caller.
	/// </summary>
	public class NonCashListAdapter : ArrayAdapter<NonCashOptionDetails>
	{
		public NonCashListAdapter(Context context, int resource, int textViewResourceId, IList<NonCashOptionDetails> items)
			: base(context, resource, textViewResourceId, items)
		{
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView (position, convertView, parent);

			var item = GetItem (position);
			// This log call runs before the null check, so a null item throws here.
			Log.Info ("renrelio", "about to show : {0}", item.ToString ());
			// Rows are left as the base adapter bound them when the item or view is null.
			if (item != null && view != null) {
				view.FindViewById<TextView> (Resource.Id.txtPayType2).Text = item.Option.Type.Text;
				view.FindViewById<TextView> (Resource.Id.txtIdNumber).Text = item.Option.IDNumber;
				view.FindViewById<TextView> (Resource.Id.txtAmount).Text = item.Option.Amount.ToString ();
				view.FindViewById<TextView> (Resource.Id.txtPageNumber).Text = item.PageNumber.ToString ();
				view.FindViewById<TextView> (Resource.Id.txtCashType).Text = item.PayType.SpanishTranslation;	
				view.FindViewById<TextView> (Resource.Id.txtPolicyNum).Text = item.PolicyNumber;	
			}
			
			
			return view;
		}
	}
}
