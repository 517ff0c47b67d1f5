using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Bundlers;
using SyraRix.Utils;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Collects one policy of a page: months and non-cash options, handed back to the page's
    /// collection screen as the bundled policy view model.
    /// </summary>
    [Activity(Label = "RenreLio - Policy Collection", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PolicyCollectionActivity : BaseActivity<PolicyCollectionViewModel>
    {
        readonly ControlModelMapper _mapper = new ControlModelMapper();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PolicyCollection);

            setTextViewValues();
            // Mapper bindings must exist before the events below can call MapFromModelAll.
            setupMapper();
            // Subscribed before the Months assignment below, so the totals it computes reach the
            // screen.
            subscribeToViewModelEvents();
            setupButtons();

            // Setting the months runs the calculator once, so the totals are shown from the start.
            _viewModel.Months = _viewModel.Months;
            // Also sets the spinner to the current months.
            _mapper.MapFromModelAll();
        }

        void setTextViewValues()
        {
            var policy = _viewModel.PolicyViewModel.Policy;
            FindViewById<TextView>(Resource.Id.policy_collection_name).Text = policy.InsuredDetails.FullName;
            // The value is formatted as text; a null value shows as an empty string.
            FindViewById<TextView>(Resource.Id.policy_collection_policy_number).Text = string.Format("{0}", policy.PolicyNumber);
            FindViewById<TextView>(Resource.Id.policy_collection_plan).Text = string.Format("{0}", policy.PolicyPlan);
        }

        void setupMapper()
        {
            _mapper.Clear();
            var mapB = new MappedControlBuilder(this, _mapper);

            // The setter parses the chosen text with int.Parse, so every MonthsOptions entry must
            // be an integer string, or it throws FormatException.
            mapB.AddSpinner(
                Resource.Id.policy_collection_months,
                CreateSpinnerArrayAdapter(_viewModel.MonthsOptions),
                () => _viewModel.Months.ToString(),
                v => _viewModel.Months = int.Parse(v),
                () => true
            );

            // READ ONLY TEXT VIEWS
            mapB.AddTextView(Resource.Id.policy_collection_premium, () => _viewModel.PremiumString);
            mapB.AddTextView(Resource.Id.policy_collection_collected, () => _viewModel.CollectedString);
            mapB.AddTextView(Resource.Id.policy_collection_discount, () => _viewModel.DiscountString);
            mapB.AddTextView(Resource.Id.policy_collection_non_cash_total, () => _viewModel.NonCashTotalString);
            mapB.AddTextView(Resource.Id.policy_collection_sum, () => _viewModel.SumString);
            mapB.AddTextView(Resource.Id.policy_collection_difference, () => _viewModel.DiffString);
        }

        void subscribeToViewModelEvents()
        {
            // Each recalculation redraws every mapped control, the months spinner included.
            _viewModel.NonWriteableTextFieldsUpdated += _mapper.MapFromModelAll;
            // The view model can close the screen the same way Done does.
            _viewModel.ReadyToClose += setResultAndClose;
        }

        void setupButtons()
        {
            FindViewById<Button>(Resource.Id.policy_collection_non_cash).Click += (s, e) =>
            {
                var intent = new Intent(this, typeof(NonCashOptionsDetailsActivity));
                // The current options go to the detail screen and come back as a replacement in
                // OnActivityResult.
                new NonCashOptionsBundle(intent).Bundle(_viewModel.NonCashOptions);
                StartActivityForResult(intent, IntentConstants.NonCashOptionsDetails_ACTIVITY);
            };

            FindViewById<Button>(Resource.Id.policy_collection_clear).Click += (s, e) =>
            {
                _viewModel.Reset();
                // Redraws from the model, since Reset does not touch the controls.
                _mapper.MapFromModelAll();
            };

            FindViewById<Button>(Resource.Id.policy_collection_done).Click += (s, e) => setResultAndClose();
        }

        /// <summary>
        /// Done means this policy is to be collected, so it goes back selected; Back returns
        /// Canceled and the page screen leaves the policy unselected.
        /// </summary>
        void setResultAndClose()
        {
            // Set before bundling, so the returned policy carries the selection.
            _viewModel.PolicyViewModel.Selected = true;

            var resultIntent = new Intent();
            // All bundlers write into the same result intent.
            new PolicyViewModelBundler(resultIntent, new PolicyBundler(resultIntent), new NonCashOptionsBundle(resultIntent), _viewModel.NonCashHelper)
                .Bundle(_viewModel.PolicyViewModel);

            SetResult(Result.Ok, resultIntent);
            Finish();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Canceled or missing data leaves the current options as they are.
            if (requestCode == IntentConstants.NonCashOptionsDetails_ACTIVITY && resultCode == Result.Ok && data != null)
            {
                // The returned list replaces the old one rather than being merged into it.
                _viewModel.NonCashOptions = new NonCashOptionsBundle(data).UnBundle().ToList();
            }
        }
    }
}
