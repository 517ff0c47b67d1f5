using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Shows non-regular transactions using the new_other_item layout; the base adapter binds
	/// TitleText and reuses recycled rows.
	/// </summary>
	internal class NewOtherListAdapter : ArrayAdapter<NonRegularTransaction>
	{
		public NewOtherListAdapter (Context context, IList<NonRegularTransaction> items)
			: base (context, Resource.Layout.new_other_item, Resource.Id.TitleText, items)
		{
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			// The base call inflates or recycles the row, so every field below must be set each
			// time to clear stale text.
			View view = base.GetView (position, convertView, parent);

			var item = GetItem (position);
			
			if (item != null) {
				view.FindViewById<TextView> (Resource.Id.TitleText).Text = string.Format ("{0}", item.Name);
				view.FindViewById<TextView> (Resource.Id.txtPhone).Text = string.Format ("{0}", item.PhoneNumber);
				view.FindViewById<TextView> (Resource.Id.txtPolicyAppHeader).Text = string.Format ("{0}", string.Format("{0}:", item.AppOrPolicy_Header));
				view.FindViewById<TextView> (Resource.Id.txtPolicyOrApp).Text = string.Format ("{0}", item.AppOrPolicy);
				view.FindViewById<TextView> (Resource.Id.txtPlanDescription).Text = string.Format ("{0}", item.PolicyPlan);
				view.FindViewById<TextView> (Resource.Id.txtAmount).Text = string.Format ("{0}", item.Amount);
				view.FindViewById<TextView> (Resource.Id.txtPremiumMult).Text = string.Format ("{0}", item.PremiumMult);
				view.FindViewById<TextView> (Resource.Id.txtCollectionType).Text = string.Format ("{0}", item.CollectionType.SpanishTranslation);
				// A transaction with no first non-cash option is shown as "Cash".
				view.FindViewById<TextView> (Resource.Id.txtNonCashOption).Text = string.Format ("{0}", (item.NonCashOption1 == null) ? "Cash" : (item.NonCashOption1.Type.Text));
			}
			
			return view;
		}

	}
}
