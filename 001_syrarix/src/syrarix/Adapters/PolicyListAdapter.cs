using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SyraRix.ViewModels;
using SyraRix.Utils;
using IxbeRo.Domain;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists policies with a selection checkbox and long-click handling; both report the policy's
	/// Index, not the list position.
	/// </summary>
	public class PolicyListAdapter : ArrayAdapter<PolicyViewModel>, View.IOnLongClickListener
	{
		private readonly Action<int,bool> _policySelectedHandler;
		private readonly int _monthsExpectedToBePayed;
		private readonly Action<int> _itemLongClickHandler;
        public bool EnableSelection { get; set;}
		
		public PolicyListAdapter(Context context, int resource, int textViewResourceId, IList<PolicyViewModel> items, Action<int,bool> policySelectedHandler, bool enableCheckBox, int monthsExpectedToBePayed, Action<int> itemLongClickHandler)
			: base(context, resource, textViewResourceId, items)
		{
			EnableSelection = enableCheckBox;
			_policySelectedHandler = policySelectedHandler;
			_monthsExpectedToBePayed = monthsExpectedToBePayed;
			_itemLongClickHandler = itemLongClickHandler;
		}
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView (position, convertView, parent);

			var policy = GetItem (position);
			if (policy != null) {

				view.FindViewById<TextView> (Resource.Id.txtIsLife).Text = policy.IsLife ? Context.GetString(Resource.String.Life) : Context.GetString(Resource.String.S_Pension);

				var chkSelected = view.FindViewById<CheckBox>(Resource.Id.ChkPolicySel);
					// The handler is detached before Checked is set so that rebinding a recycled
					// row does not report a false selection change.
					chkSelected.CheckedChange -= new EventHandler<CompoundButton.CheckedChangeEventArgs>(chkSelected_CheckedChange);
					chkSelected.Checked = policy.Selected;
					chkSelected.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(chkSelected_CheckedChange);
					// The Tag carries the policy Index that the checkbox and long-click handlers
					// parse back into an int.
					chkSelected.Tag = policy.Index;
					chkSelected.Enabled = EnableSelection;
				if(policy.Selected) {
					// A selected policy shows its status after paying, e.g. CurDLPMult 5 with
					// MonthsToPay 3 gives 2.
					int newDLPMult = policy.Policy.CurDLPMult - policy.MonthsToPay;
					view.FindViewById<ImageView> (Resource.Id.imgmultplesStatus).SetImageResource (PolicyStatusImages.GetImageIndexByMonths(newDLPMult).ResourceId);	
					view.FindViewById<TextView> (Resource.Id.txtDLP).Text = string.Format ("{0}", policy.Policy.NewDLPFormatted("MM/yyyy")); 				
				}
				else {
					view.FindViewById<ImageView> (Resource.Id.imgmultplesStatus).SetImageResource (PolicyStatusImages.GetImageIndexByMonths(policy.Policy.CurDLPMult).ResourceId);	
					view.FindViewById<TextView> (Resource.Id.txtDLP).Text = string.Format ("{0}", policy.Policy.DLPFormatted("MM/yyyy")); 
				}

				view.FindViewById<TextView> (Resource.Id.txtPolicyHolderName).Text = policy.Policy.InsuredDetails.FullName;
		
				var txtMonthsToPay = view.FindViewById<TextView> (Resource.Id.txtMonthsToPay);
				txtMonthsToPay.Text = string.Format ("{0}", policy.MonthsToPay);
				// Red marks a policy whose months to pay are below the expected count, e.g. 2
				// against an expected 3.
				Color monthsColor = CanBePayedToExpectedNumberOfMonths(policy) ? Color.Red : this.Context.Resources.GetColor (Resource.Color.sss_black);
				txtMonthsToPay.SetTextColor (monthsColor);

		
				view.FindViewById<TextView> (Resource.Id.txtPolicyNumber).Text = string.Format ("{0}", policy.Policy.PolicyNumber);
				view.FindViewById<TextView> (Resource.Id.txtPolicyPlan).Text = string.Format ("{0}", policy.Policy.PolicyPlan);
				view.FindViewById<TextView> (Resource.Id.txtPhoneNo).Text = string.Format ("{0}", policy.Policy.InsuredDetails.Phone.FormatAsPhoneNumber());
			
			
				view.FindViewById<TextView> (Resource.Id.txtPremium).Text = string.Format ("{0}", policy.Policy.Premium);
			
				view.FindViewById<TextView> (Resource.Id.txtTotalCollected).Text = string.Format ("{0}", policy.Policy.TotalCollected);
			
				view.FindViewById<TextView> (Resource.Id.txtPayDay).Text = string.Format ("{0}", policy.Policy.PayDay.ToString ());

				// A zero face amount is shown as blank rather than as a zero value.
				string strFaceAmount = policy.Policy.FaceAmount.IsZero ? string.Empty : policy.Policy.FaceAmount.ToString ();

				view.FindViewById<TextView> (Resource.Id.txtFace).Text = string.Format ("{0}", strFaceAmount);

				// The adapter itself handles long clicks, so each bound row routes back to
				// OnLongClick.
				view.SetOnLongClickListener (this);
			}
			
			return view;
		}

		private bool CanBePayedToExpectedNumberOfMonths(PolicyViewModel item)
		{
			return item.MonthsToPay < _monthsExpectedToBePayed;
		}

		void chkSelected_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			var checkBox = (CheckBox) sender;

            Android.Util.Log.Info("renrelio", string.Format("chkSelected_CheckedChange {0}, {1}", ((CheckBox)sender).Tag, e.IsChecked));
			// The Tag must hold an int, as set in GetView, or int.Parse throws.
			_policySelectedHandler (int.Parse (checkBox.Tag.ToString ()), e.IsChecked);
		}

		public bool OnLongClick(View v)
		{
			var checkBox = v.FindViewById<CheckBox> (Resource.Id.ChkPolicySel);
			
			if (checkBox != null) {
				_itemLongClickHandler (int.Parse (checkBox.Tag.ToString ()));
			}

			// Returning true consumes the long click, so no ordinary click follows it.
			return true;
		}

	}
}
