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
    /// Chooses the agent for a bootstrap sync: the number goes into the shared AgentInfo (the sync
    /// stores it in the preferences) and back to the caller.
    /// </summary>
    [Activity(Label = "Change Agent", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeAgentActivity : BaseActivity<IChangeAgentViewModel>
    {
        EditText _txtAgentNumber;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_change_agent);

            var currentAgent = this._viewModel.AppPreferences.getAgentID();
            // A null or empty stored agent is shown as "not set".
            FindViewById<TextView>(Resource.Id.change_agent_current).Text = string.Format("Current agent: {0}", string.IsNullOrEmpty(currentAgent) ? "not set" : currentAgent);
            FindViewById<TextView>(Resource.Id.change_agent_server).Text = string.Format("Server: {0}", this._viewModel.SyncSettings.ServiceUriSmart);

            _txtAgentNumber = FindViewById<EditText>(Resource.Id.change_agent_number);
            // These filters only limit typing. The number is still validated when OK is pressed.
            _txtAgentNumber.SetFilters(new IInputFilter[] { this._viewModel.NumbersOnlyFilter, new InputFilterLengthFilter(AgentNumberType.AGENT_NUMBER_MAX_LENGTH) });

            FindViewById<Button>(Resource.Id.change_agent_btn_ok).Click += (s, e) => chooseAgent();
            FindViewById<Button>(Resource.Id.change_agent_btn_cancel).Click += (s, e) =>
            {
                // Cancel leaves AgentInfo untouched.
                SetResult(Result.Canceled);
                Finish();
            };
        }

        void chooseAgent()
        {
            var agentNumber = _txtAgentNumber.Text;
            // Empty text is refused here, whatever the validator would accept.
            if (string.IsNullOrEmpty(agentNumber) || !AgentNumberType.IsValidAgentNumberOrNull(agentNumber))
            {
                Toast.MakeText(this, "Enter a 4 digit agent number", ToastLength.Short).Show();
                return;
            }

            // Written to the shared AgentInfo before returning, so the sync sees the new agent
            // even if the caller ignores the extra.
            this._viewModel.AgentInfo.AgentNumber = new AgentNumberType(agentNumber);

            var data = new Intent();
            // The caller receives the entered text, the same digits given to AgentNumberType.
            data.PutExtra(IntentConstants.AGENT_NUMBER, agentNumber);
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
