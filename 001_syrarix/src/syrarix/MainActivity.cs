using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SyraRix.ViewModels;
using SyraRix.Activities.Phone;
using Android.Widget;
using SyraRix.Activities;
using formbuilder.Activities;

namespace SyraRix
{
    [Activity(Label = "Agent Portal", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/DefalutTheme")]
    public class MainActivity : Activities.Phone.BaseActivity<MainActivityViewModel>
    {
        #region Private instance variables

        MyProgressDialog myProgressDialog;

        Button btnSearch, btnRecon, btnCalculator, btnNewOtherBusiness;

        TextView txtAgentName, txtAgentNumber, txtCurrentMonth, txtVersion;

        #endregion

        #region overridden functions
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            this.hookupButtons();
            this.hookupTextViews();

            // The version name comes from the installed package, e.g. "1.2" shows as "Version
            // 1.2".
            this._viewModel.AppVersion = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
            this.txtVersion.Text = String.Format("{0} {1}", "Version", this._viewModel.AppVersion);

            this._viewModel.AgentLogin += this.showLoginActivity;
            this._viewModel.ValidateSecretary += this.showSecretaryValidationActivity;
            this._viewModel.SyncOptions += this.showSyncOptions;
            // UpdateUI re-runs hookupTextViews so the agent details refresh after the view model
            // changes.
            this._viewModel.UpdateUI += this.hookupTextViews;

            // Runs only on first creation. When the activity is recreated from saved state, the
            // login and sync flow is not started again.
            if (bundle == null)
                this._viewModel.Continue();
        }
        #endregion

        #region private methods
        private void hookupTextViews()
        {
            this.txtVersion = FindViewById<TextView>(Resource.Id.txtVersion);
            this.txtAgentName = FindViewById<TextView>(Resource.Id.txtAgentName);
            this.txtAgentNumber = FindViewById<TextView>(Resource.Id.txtAgentNumber);
            this.txtCurrentMonth = FindViewById<TextView>(Resource.Id.txtCurrentMonth);

            // The views are always looked up, but they are only filled once an agent ID is set and
            // the local database exists. Until then they keep their current text.
            if (!this._viewModel.AgentIdIsSetAndDbExists)
                return;

            this.txtCurrentMonth.Text = this._viewModel.CurrentMonth;
            this.txtAgentNumber.Text = String.Format("{0}", this._viewModel.CurrentAgentNumber);
            this.txtAgentName.Text = String.Format("{0}", this._viewModel.CurrentAgentName);
        }

        private void hookupButtons()
        {
            this.btnSearch = FindViewById<Button>(Resource.Id.btnSearch);
            this.btnSearch.Click += (object sender, EventArgs args) => { this.showActivityWithNoExpectedResult(typeof(SearchActivity)); };

            this.btnRecon = FindViewById<Button>(Resource.Id.btnRecon);
            this.btnRecon.Click += (object sender, EventArgs args) => { this.showActivityWithNoExpectedResult(typeof(ReconActivity)); };

            this.btnCalculator = FindViewById<Button>(Resource.Id.btnCalculator);
            this.btnCalculator.Click += (object sender, EventArgs args) => { this.showActivityWithNoExpectedResult(typeof(CalculatorActivity)); };

            this.btnNewOtherBusiness = FindViewById<Button>(Resource.Id.btnNewOtherBusiness);
            this.btnNewOtherBusiness.Click += (object sender, EventArgs args) => { this.showActivityWithNoExpectedResult(typeof(OtherBusinessActivity)); };

            Button btnSync = FindViewById<Button>(Resource.Id.btnSync);
            // Sync runs the same flow the first launch starts.
            btnSync.Click += (object s, EventArgs e) => this._viewModel.Continue();

            Button btnElectronicForm = FindViewById<Button>(Resource.Id.btnElectronicForms);
            btnElectronicForm.Click += (object s, EventArgs e) => this.showActivityWithNoExpectedResult(typeof(FormSelectionActivity));

            this.FindViewById(Resource.Id.btnVehicleSearch).Click += (s, e) => this.showActivityWithNoExpectedResult(typeof(VehicleSearchActivity));
        }

        private void showSecretaryValidationActivity(bool showCancelOption)
        {
            Intent secretaryPinActivity = new Intent(this, typeof(SecretaryPinActivity));
            Bundle extras = new Bundle();
            extras.PutBoolean("showCancelOption", showCancelOption);
            secretaryPinActivity.PutExtras(extras);
            // Request codes 1, 2 and 4 must match the cases in OnActivityResult.
            this.StartActivityForResult(secretaryPinActivity, 2);
        }

        private void showLoginActivity()
        {
            Intent loginActivityIntent = new Intent(this, typeof(LoginActivity));
            this.StartActivityForResult(loginActivityIntent, 1);
        }

        private void showSyncOptions(string secretaryPin, bool localDbExists, bool isAgentLogin)
        {
            Intent syncActivity = new Intent(this, typeof(SyncMenuActivity));

            Bundle syncActivityExtras = new Bundle();
            syncActivityExtras.PutString("secretaryPin", secretaryPin);
            syncActivityExtras.PutBoolean("localDbExists", localDbExists);
            syncActivityExtras.PutBoolean("isAganetLogin", isAgentLogin);
            // The sync activity reads these extras by these exact keys.
            syncActivity.PutExtras(syncActivityExtras);

            this.StartActivityForResult(syncActivity, 4);
        }

        private void showActivityWithNoExpectedResult(Type typeofActivity)
        {
            Intent activity = new Intent(this, typeofActivity);
            this.StartActivity(activity);
        }

        #endregion

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent intentData)
        {
            base.OnActivityResult(requestCode, resultCode, intentData);

            switch (requestCode)
            {
                case 1:
                    // A login that does not return OK is reported as cancelled, with no secretary
                    // option.
                    if (resultCode == Result.Ok)
                        this._viewModel.OnLoginActivityResult(false, intentData.GetBooleanExtra("secretaryLoginOptionChosen", false));
                    else
                        this._viewModel.OnLoginActivityResult(true, false);

                    break;

                case 2:
                    // The PIN is read only on OK; on any other result it is null.
                    string secretaryPin = resultCode == Result.Ok ? intentData.GetStringExtra("secretaryPin") : null;

                    if (resultCode == Result.Ok)
                    {
                        bool isAgentLoginFromSecretaryLogin = intentData.GetBooleanExtra("isAganetLogin", false);
                        // Inside this branch the result is OK, so the cancelled flag passed here
                        // is always false.
                        this._viewModel.OnSecretaryLoginResult(resultCode != Result.Ok, secretaryPin, isAgentLoginFromSecretaryLogin);
                    }
                    else
                        this._viewModel.OnSecretaryLoginResult(true, null, false);

                    break;

                case 4:
                    if (resultCode == Result.Ok)
                        this._viewModel.SetSyncSuccess(true);

                    // The flow continues after any sync result, but success is only recorded on
                    // OK.
                    this._viewModel.Continue();
                    break;
            }
        }
    }
}
