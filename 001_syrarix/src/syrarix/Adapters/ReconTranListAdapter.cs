using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists reconciliation transactions; the date shows the full time only on extra-large layouts.
	/// </summary>
	public class ReconTranListAdapter : ArrayAdapter<PaymentTypeDetailsForRecon>
	{
		public ReconTranListAdapter (Context context, int resource, int textViewResourceId, IList<PaymentTypeDetailsForRecon> items)
			: base (context, resource, textViewResourceId, items)
		{
		}
		
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView (position, convertView, parent);
			
			var item = GetItem (position);

            // The row's Tag may name a size layout; a non-string Tag fails the cast and leaves
            // "default".
            string testSize = "default";
            try { testSize = (string)view.Tag;} catch {}

            if (item != null) {
				// A null Tag casts to null and makes Equals throw here.
				view.FindViewById<TextView> (Resource.Id.txtTransDate).Text = testSize.Equals("xlarge") ? item.TransDate.ToString() : item.TransDate.ToShortDateString();
				view.FindViewById<TextView> (Resource.Id.txtDescription).Text = item.Debit;
				view.FindViewById<TextView> (Resource.Id.txPage).Text = string.Format ("{0}", item.page);
				view.FindViewById<TextView> (Resource.Id.txPolicy).Text = string.Format ("{0}", item.policyAppNumber);
				view.FindViewById<TextView> (Resource.Id.txtPremium).Text = string.Format ("{0}", item.PolicyPremium);
				view.FindViewById<TextView> (Resource.Id.txtTransAmount).Text = string.Format ("{0}", item.amount);
				view.FindViewById<TextView> (Resource.Id.txtTransType).Text = string.Format ("{0}", item.CollectionType.SpanishTranslation);
				view.FindViewById<TextView> (Resource.Id.txtreciboNum).Text = string.Format ("{0}", item.TransNumber);		
			}
			
			return view;
		}
	}
}
