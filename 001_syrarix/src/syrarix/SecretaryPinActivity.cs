using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using SyraRix.Activities.Phone;

namespace SyraRix
{
	[Activity (Label = "Validate Secretary", 
		ScreenOrientation = ScreenOrientation.Portrait,
		Theme = "@style/DefalutTheme",
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]			
	public class SecretaryPinActivity : BaseActivity<ViewModels.ISecretaryPINViewModel>
	{
		EditText txtPin;
	    CheckBox chkUseAgentPin;
		MyProgressDialog myProgressDialog;

		bool pinIsGood;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

		    bool showCancelOption = Intent.GetBooleanExtra("showCancelOption", false);
			SetContentView (Resource.Layout.activity_secretary_pin);

			txtPin = FindViewById<EditText> (Resource.Id.secretary_pin_input);
			// Only digits are accepted, and at most 4 of them.
			txtPin.SetFilters (new IInputFilter[] { _viewModel.NumbersOnlyFilter , new InputFilterLengthFilter(4) });

            var btnSettings = FindViewById<Button>(Resource.Id.secretary_pin_btn_settings);
            btnSettings.Click += delegate
            {
                var startActivityIntent = new Intent(this, typeof(SettingsActivity));
                StartActivity(startActivityIntent);
            };

            var btnSubmit = FindViewById<Button> (Resource.Id.secretary_pin_btn_submit);
			btnSubmit.Click += validatePin;

		    var btnCancel = FindViewById<Button>(Resource.Id.secretary_pin_btn_cancel);
		    btnCancel.Visibility = showCancelOption ? ViewStates.Visible : ViewStates.Invisible;
		    btnCancel.Click += delegate
		    {
		        var data = new Intent();
                // This flag lets the caller tell this button apart from other ways the activity
                // ends with Canceled.
                data.PutExtra("cancelOptionChosen", true);
                SetResult(Result.Canceled, data);
		        Finish();
		    };

		    // Read on the worker thread in validatePin, so it has to be assigned before any Submit
		    // click can happen.
		    chkUseAgentPin = FindViewById<CheckBox>(Resource.Id.chkUseAgentPin);
		}
			
		void validatePin (object sender, EventArgs e) 
		{
			Log.Info ("renrelio", "-SecPinActivityinside validate pin");

			myProgressDialog = MyProgressDialog.Show (this, "Validating PIN", "Validating");
			// Validation runs off the UI thread. The outcome is posted back with RunOnUiThread,
			// and only there are the dialog and views touched.
			ThreadPool.QueueUserWorkItem (state => {
			    string secPin;
			    bool result;
                // When the agent PIN box is ticked, the typed value counts as an agent PIN. The
                // secretary PIN comes from the view model, and an empty or whitespace result means
                // the check failed.
                if (chkUseAgentPin.Checked)
			    {
			        secPin = _viewModel.ValidateAgentPinAndGetSecretaryPin(txtPin.Text);
			        result = !string.IsNullOrWhiteSpace(secPin);
			    }
                else
			    {
			        secPin = txtPin.Text;
			        result = _viewModel.ValidatePin(secPin);
			    }
			    
				RunOnUiThread (() => {
					pinIsGood = result;
					afterValidationStep (secPin);
				});
			});
		}

		void afterValidationStep (string pin) 
		{
			Log.Info ("renrelio", "-SecPinActivityIn afterValidationStep, result is {0}", pinIsGood);
			myProgressDialog.Dismiss ();

			if (pinIsGood) {
			    var data = new Intent();
			    // The caller reads these extras by key, so "secretaryPin" and "isAganetLogin" must
			    // keep their exact spelling.
			    data.PutExtra("secretaryPin", pin);
			    data.PutExtra("isAganetLogin", chkUseAgentPin.Checked);
				SetResult (Result.Ok, data);
			    Finish();
			} else {
				// On failure the field is cleared and the view model message is shown, but only if
				// there is one.
				txtPin.Text = string.Empty;

				if (!string.IsNullOrWhiteSpace(_viewModel.ValidationResultMessage))
				    Toast.MakeText(this, _viewModel.ValidationResultMessage, ToastLength.Short).Show();
			}
		}
	}
}
