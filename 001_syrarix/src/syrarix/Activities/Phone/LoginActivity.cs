using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Utils;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Agent login over ILoginViewModel: returns OK once the stored agent's number is entered on a
    /// recently synced, unlocked app, or when the secretary login is chosen.
    /// </summary>
    [Activity(Label = "Agent Login", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity<ILoginViewModel>
    {
        EditText _txtAgentNumber;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_login);

            _txtAgentNumber = FindViewById<EditText>(Resource.Id.login_agent_number);
            // Uses the same filters as the change-agent screen, digits up to
            // AGENT_NUMBER_MAX_LENGTH.
            _txtAgentNumber.SetFilters(new IInputFilter[] { this._viewModel.NumbersOnlyFilter, new InputFilterLengthFilter(AgentNumberType.AGENT_NUMBER_MAX_LENGTH) });

            FindViewById<Button>(Resource.Id.login_btn_submit).Click += login;
            // The secretary login returns OK without checking the entered number.
            FindViewById<Button>(Resource.Id.login_btn_secretary).Click += (s, e) => finishWithResult(true);
        }

        void login(object sender, EventArgs e)
        {
            // Validate gives null for text it refuses. The field is then cleared for a fresh try.
            var agentNumber = this._viewModel.Validate(_txtAgentNumber.Text);
            if (agentNumber == null)
            {
                _txtAgentNumber.Text = string.Empty;
                Toast.MakeText(this, "Invalid agent number", ToastLength.Short).Show();
                return;
            }

            // Both cases need a sync first, which the secretary login leads to.
            if (this._viewModel.IsAppLocked())
            {
                Toast.MakeText(this, "The app is locked. Use the secretary login to sync.", ToastLength.Long).Show();
                return;
            }

            // Checked only after the number is valid and the app is unlocked, so Value is set
            // here.
            if (!this._viewModel.HasSyncedWithinSpecifiedTimeWindow(agentNumber.Value))
            {
                Toast.MakeText(this, "There is no recent sync. Use the secretary login to sync.", ToastLength.Long).Show();
                return;
            }

            finishWithResult(false);
        }

        void finishWithResult(bool secretaryLoginOptionChosen)
        {
            var data = new Intent();
            // The caller tells the two OK results apart by this extra: true for the secretary
            // login, false for the agent login.
            data.PutExtra(IntentConstants.LOGIN_ACTIVITY_REDIRECT_TO_SEC_LOGIN, secretaryLoginOptionChosen);
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
