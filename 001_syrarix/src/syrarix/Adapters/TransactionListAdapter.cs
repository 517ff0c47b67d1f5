using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.ViewModels;

namespace SyraRix.Adapters
{
	/// <summary>
	/// Lists page transactions with a selection checkbox whose Tag holds the item Index.
	/// </summary>
	public class TransactionListAdapter : ArrayAdapter<IPageTransactionViewModel<BaseTransaction>>
		
	{
		private readonly Action<int,bool> _transactionSelectedHandler;
		
        public bool EnableSelection { get; set;}
		
		public TransactionListAdapter(Context context, int resource, int textViewResourceId, IList<IPageTransactionViewModel<BaseTransaction>> items, Action<int, bool> transactionSelectedHandler, bool enableCheckBox)
			: base(context, resource, textViewResourceId, items)
		{			
			EnableSelection = enableCheckBox;
			_transactionSelectedHandler = transactionSelectedHandler;
		}
		
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView (position, convertView, parent);

			var item = GetItem (position);
			if (item != null)
			{
				CheckBox chk = view.FindViewById<CheckBox>(Resource.Id.CHKitemSelected);
					// The handler is detached while Checked is restored so that recycled rows do
					// not raise a false selection change.
					chk.CheckedChange -= new EventHandler<CompoundButton.CheckedChangeEventArgs>(chkSelected_CheckedChange);
					chk.Checked = item.Selected;
					chk.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(chkSelected_CheckedChange);
					chk.Tag = item.Index;
					chk.Enabled = EnableSelection;
					


                string testSize = "default";
                // A non-string row Tag fails the cast and keeps "default"; a null Tag makes Equals
                // below throw.
                try { testSize = (string)view.Tag;} catch {}

                view.FindViewById<TextView>(Resource.Id.txtAgent).Text = string.Format("{0}", item.CollectingAgent);
				view.FindViewById<TextView>(Resource.Id.txtCurPM).Text = string.Format("{0}", item.CurrentDLPMult);		
				view.FindViewById<TextView>(Resource.Id.txtPol).Text = string.Format("{0}", item.PolicyNumber);
				view.FindViewById<TextView>(Resource.Id.txtPlanDesc).Text = string.Format("{0}", item.PolicyPlan);
				view.FindViewById<TextView>(Resource.Id.txtAmount).Text = string.Format("{0}", item.Amount);
				view.FindViewById<TextView>(Resource.Id.txtPremPerPM).Text = string.Format("{0}", item.Premium);
                view.FindViewById<TextView>(Resource.Id.txtTrandDate).Text = string.Format("{0}", testSize.Equals("xlarge") ? item.CurrentDate.ToString() : item.CurrentDate.ToShortDateString());
				// A non-cash total equal to zero is shown as blank.
				view.FindViewById<TextView>(Resource.Id.txtNonCash).Text = string.Format("{0}", item.NonCashTotal.Equals(new Money(0.0f)) ? "" : item.NonCashTotal.ToString());


			}
			
			return view;
		}


		private void chkSelected_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			var checkBox = (CheckBox) sender;
					
			// The handler is called only when one was given, passing the parsed Index and the new
			// state.
			_transactionSelectedHandler.RaiseIfNotNull (int.Parse (checkBox.Tag.ToString ()), e.IsChecked);

		}
	}
}
