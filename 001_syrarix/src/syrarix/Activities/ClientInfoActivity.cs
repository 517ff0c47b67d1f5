using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using SyraRix.Activities.Phone;
using SyraRix.Bundlers;
using SyraRix.ViewModels;
using SyraRix.Utils.ViewMapper;
using IxbeRo.Domain;

namespace SyraRix.Activities
{
	[Activity(
		Label = "RenreLio - Client Information",
		Theme = "@style/DefalutTheme",
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ClientInfoActivity : BaseActivity<ClientInfoViewModel>
	{
		private Spinner _payDaySpinner;
		private int _origPayDay;
		private readonly ControlModelMapper _mapper = new ControlModelMapper();

		public const int DIALOG_SAVE_NEEDED = 1;
		public const int DIALOG_PROCEED_WITH_SAVE = 2;
		public const int DIALOG_SAVE_FAILED = 3;
		public const int DIALOG_SAVE_SUCCESS = 4;

		/// <summary>
		/// Compares against the pay day read at creation; the spinner's setter changes the model's
		/// value directly.
		/// </summary>
		private bool PayDayHasChanged { get { return _origPayDay != _viewModel.ClientInfo.PayDay; } }

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);       
			SetContentView (Resource.Layout.ClientInformation);  

			SetupViewModelEvents();

			_payDaySpinner = FindViewById<Spinner>(Resource.Id.ClientInfoPayDaySelector);

			setTextViewValues ();

			createControlMap ();

			// Taken before MapFromModelAll fills the spinner, so this is the reference point for
			// unsaved changes.
			_origPayDay = _viewModel.ClientInfo.PayDay;
			Log.Info ("renrelio", "Current Pay Day = " + _origPayDay.ToString());
			_mapper.MapFromModelAll();
			Log.Info ("renrelio", "done with mapfrommodelall");
		}

		void SetupViewModelEvents()
		{
			_viewModel.ReadyToClose += () =>
				{
					SetResult (Result.Ok);

					Finish();
				};

			_viewModel.ShowSaveNeededDialog += () => 
				{
					int dialog = (int)ClientInfoActivity.DIALOG_SAVE_NEEDED;
					ShowDialog(dialog);
				};

			_viewModel.ShowDialogAfterSave += (success) =>
				{
					int dialog = success ? ClientInfoActivity.DIALOG_SAVE_SUCCESS : ClientInfoActivity.DIALOG_SAVE_FAILED;
					Log.Info("srenrelio", "show success dialog");
					ShowDialog(dialog);
				};
		}

		private void setTextViewValues() {
			FindViewById<TextView> (Resource.Id.ClientInfoInsuredName).Text = 				_viewModel.ClientInfo.InsuredDetails.FullName;
			FindViewById<TextView> (Resource.Id.ClientInfoPageNumber).Text = 				string.Format ("{0}", _viewModel.ClientInfo.PageNumber);
			FindViewById<TextView> (Resource.Id.ClientInfoPolicyNumber).Text = 				string.Format ("{0}", _viewModel.ClientInfo.PolicyNumber);
			FindViewById<TextView> (Resource.Id.ClientInfoPolicyPlan).Text = 				string.Format ("{0}", _viewModel.ClientInfo.PolicyPlan);
			FindViewById<TextView> (Resource.Id.ClientInfoPolicyHolderPhone).Text = 		string.Format ("{0}", _viewModel.ClientInfo.InsuredDetails.Phone.FormatAsPhoneNumber());
			FindViewById<TextView> (Resource.Id.ClientInfoPolicyHolderAddress).Text =
				string.Format ("{0} {1} {2}", 
					_viewModel.ClientInfo.FullAddress.Address1.Trim(),
				  	_viewModel.ClientInfo.FullAddress.Address2.Trim(),
				  	_viewModel.ClientInfo.FullAddress.Address3.Trim()
				);
			FindViewById<TextView> (Resource.Id.ClientInfoPolicyHolderCityStateZip).Text =	_viewModel.ClientInfo.FullAddress.CityStateZip;


			FindViewById<TextView> (Resource.Id.ClientInfoAgentCode).Text = 				string.Format ("{0}", _viewModel.ClientInfo.AgentNumber);


		}

		private void createControlMap() {
			_mapper.Clear ();

			var builder = new MappedControlBuilder(this, _mapper);
			builder.AddSpinner(
				Resource.Id.ClientInfoPayDaySelector,
				CreateSpinnerArrayAdapter(_viewModel.PayDayOptions, Resource.Layout.PayDayCustomDropdown),
				() => { return _viewModel.ClientInfo.PayDay.ToString(); },
				(v)=> {
					_viewModel.ClientInfo.PayDay = int.Parse(v);
					Log.Info ("renrelio", "Selected new Pay Day = " + _viewModel.ClientInfo.PayDay.ToString());
				},
				() => { return true; });
		}

		/// <summary>
		/// With an unsaved pay day change, Back asks through the view model instead of leaving.
		/// </summary>
		public override void OnBackPressed () {
			if (PayDayHasChanged)
				_viewModel.ShowSaveNeeded();
			else
				base.OnBackPressed();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.savemenu, menu);
			return true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item) {
			switch (item.ItemId) {
			case Resource.Id.action_save:     // "Save" menu item
				if (PayDayHasChanged)
					_viewModel.SavePayDay ();
				else
					Toast.MakeText (this, "Policy Pay Day has not been changed. Nothing to save.", ToastLength.Long).Show ();
				return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		protected override Dialog OnCreateDialog (int id) {
			Dialog dialog = null;

			var builder = new AlertDialog.Builder (this);

			switch (id) {
			case DIALOG_SAVE_NEEDED:
			// Both ids share one dialog; "No" closes the screen only when the question came from
			// leaving with unsaved changes.
			case DIALOG_PROCEED_WITH_SAVE:

				builder.SetMessage (_viewModel.SaveQuestion);
				builder.SetCancelable (false);

				builder.SetNegativeButton ("No", (s, e) => {
					if (id == DIALOG_SAVE_NEEDED) // only if back button (or menu with madlib) brought us here to ask a question
						Finish();
				});
				builder.SetPositiveButton ("Yes", delegate {
					_viewModel.SavePayDay ();
				});
				dialog = builder.Create ();
				break;
			case DIALOG_SAVE_FAILED:
				builder.SetMessage (_viewModel.SaveFailedMessage);
				builder.SetCancelable (false);
				builder.SetNeutralButton ("Ok", (s, e) => {  });
				dialog = builder.Create ();
				break;
			case DIALOG_SAVE_SUCCESS:
				builder.SetMessage (_viewModel.SaveSuccessMessage);
				builder.SetCancelable (false);
				builder.SetNeutralButton ("Ok", (s, e) => { 
					// worried about the user clicking on the save menu item multiple times before the save was completed
					RemoveDialog(DIALOG_SAVE_SUCCESS);
					SetIntentAndClose();
				});
				dialog = builder.Create ();
				break;
			}
			return dialog;
		}

		/// <summary>
		/// Returns the changed pay day to the caller in the result intent, which is sent only after
		/// a successful save.
		/// </summary>
		private void SetIntentAndClose()
		{
			//an intent is only required when the payday has been changed.
			//so if the user goes back without making any changes, there is no need to reprint ...
			Intent refreshResults = new Intent("");
			var bundler = new ClientInfoResultBundler(refreshResults);
			var clientInfoResult = new ClientInfoResult(_viewModel.ClientInfo.PolicyNumber, _viewModel.ClientInfo.PolicyPlan, _viewModel.ClientInfo.PayDay, false, -1); //there is no real use for these parameters at the moment.
			bundler.Bundle(clientInfoResult);

			SetResult (Result.Ok, refreshResults);
			Log.Info("renrelio", "ClientInfoActivity : about to finish");

			Finish();
		}
	}
}
