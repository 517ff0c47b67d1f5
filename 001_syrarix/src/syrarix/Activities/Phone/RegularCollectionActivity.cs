using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using SyraRix.Adapters;
using SyraRix.Bundlers;
using SyraRix.Utils;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Collects one page: lists its policies, pays the whole page or single policies, and opens the
    /// policy, non-cash, void, pay day, client and e-payment screens.
    /// </summary>
    [Activity(Label = "RenreLio - Regular Collection", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegularCollectionActivity : BaseActivity<RegularCollectionViewModel>
    {
        /// <summary>
        /// Ids for ShowDialog and OnCreateDialog; they must stay distinct. Android builds a managed
        /// dialog once per id and shows the same instance again later. A message is therefore read
        /// only when its dialog is first created, unless the dialog is removed.
        /// </summary>
        public const int DIALOG_PROCEED_WITH_COLLECT = 1;
        public const int DIALOG_PROCEED_WITH_CANCEL = 2;
        public const int DIALOG_SAVE_FAILED = 3;
        public const int DIALOG_SAVE_SUCCESS = 4;

        /// <summary>
        /// Intent extra key under which the e-payment JSON goes to EPaymentActivity.
        /// </summary>
        public const string EXTRA_EPAYMENT_JSON = "EPaymentJson";

        ListView _policyList;
        readonly ControlModelMapper _mapper = new ControlModelMapper();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.RegularCollection);

            _policyList = FindViewById<ListView>(Resource.Id.regular_collection_policies);

            // The mapper is built before the view model events are subscribed, since
            // NonWriteableTextFieldsUpdated calls straight into _mapper. The list and controls are
            // filled last, so they show the starting state.
            setTextViewValues();
            setupMapper();
            subscribeToViewModelEvents();
            setupButtons();

            bindPolicyList();
            _mapper.MapFromModelAll();
        }

        void setTextViewValues()
        {
            FindViewById<TextView>(Resource.Id.regular_collection_name).Text = _viewModel.FullName;
            FindViewById<TextView>(Resource.Id.regular_collection_page).Text = string.Format("{0}", _viewModel.PageNumber);
            FindViewById<TextView>(Resource.Id.regular_collection_agent).Text = string.Format("{0}", _viewModel.AgentNumber);
            FindViewById<TextView>(Resource.Id.regular_collection_address).Text = string.Format("{0}", _viewModel.FullAddress);
        }

        void setupMapper()
        {
            // Clearing first means a second setup does not map any control twice.
            _mapper.Clear();
            var mapB = new MappedControlBuilder(this, _mapper);

            mapB.AddCheckBox(
                Resource.Id.regular_collection_pay_entire_premium,
                () => _viewModel.PayEntirePremium,
                v => _viewModel.PayEntirePremium = v
            );

            // Months apply to the whole page; single policies get theirs on the policy screen.
            mapB.AddSpinner(
                Resource.Id.regular_collection_months,
                CreateSpinnerArrayAdapter(_viewModel.MonthsOptions),
                () => _viewModel.Months.ToString(),
                v => _viewModel.Months = int.Parse(v),
                () => _viewModel.PayEntirePremium
            );

            // READ ONLY TEXT VIEWS
            mapB.AddTextView(Resource.Id.regular_collection_premium, () => _viewModel.PremiumString);
            mapB.AddTextView(Resource.Id.regular_collection_collected, () => _viewModel.CollectedString);
            mapB.AddTextView(Resource.Id.regular_collection_discount, () => _viewModel.DiscountString);
            mapB.AddTextView(Resource.Id.regular_collection_non_cash_total, () => _viewModel.NonCashTotalString);
            mapB.AddTextView(Resource.Id.regular_collection_sum, () => _viewModel.SumString);
            mapB.AddTextView(Resource.Id.regular_collection_difference, () => _viewModel.DiffString);

            // The page's non-cash options belong to the primary policy, so they are entered here
            // only when the entire premium is paid.
            var nonCashButton = new ControlMap<Button>(FindViewById<Button>(Resource.Id.regular_collection_non_cash)) { ShouldBeEnabledFunc = () => _viewModel.PayEntirePremium };
            // This map has no value to read or write; it only drives the button's enabled state
            // from the pay mode.
            _mapper.Add(nonCashButton);
        }

        void subscribeToViewModelEvents()
        {
            _viewModel.NonWriteableTextFieldsUpdated += _mapper.MapFromModelAll;
            _viewModel.PolicyViewModelsChanged += bindPolicyList;

            _viewModel.ReadyToClose += () =>
            {
                // The result is set before Finish so the caller receives Ok.
                SetResult(Result.Ok);
                Finish();
            };

            _viewModel.ShowDialogFor += (collectOrCancel) =>
            {
                // true asks before collecting an amount that differs from the page premium.
                ShowDialog(collectOrCancel ? DIALOG_PROCEED_WITH_COLLECT : DIALOG_PROCEED_WITH_CANCEL);
            };

            _viewModel.ShowDialogAfterSave += (success) =>
            {
                ShowDialog(success ? DIALOG_SAVE_SUCCESS : DIALOG_SAVE_FAILED);
            };

            _viewModel.ShowPolicyCollectionScreen += (index) =>
            {
                var intent = new Intent(this, typeof(PolicyCollectionActivity));
                createPolicyViewModelBundler(intent).Bundle(_viewModel.PolicyViewModelFor(index));
                StartActivityForResult(intent, IntentConstants.POLICY_COLLECTION_ACTIVITY);
            };

            _viewModel.ShowVoidTransactionsScreen += (pageNumber, agentNumber) =>
            {
                var intent = new Intent(this, typeof(VoidTransactionsActivity));
                // BasicAgentPage takes the agent number first, the reverse of this event's
                // argument order.
                new PageAndAgentNumberBundler(intent).Bundle(new BasicAgentPage(agentNumber, pageNumber));
                StartActivityForResult(intent, IntentConstants.VOID_TRANSACTIONS_ACTIVITY);
            };
        }

        void setupButtons()
        {
            FindViewById<Button>(Resource.Id.regular_collection_collect).Click += (s, e) => _viewModel.ValidateCollection();

            FindViewById<Button>(Resource.Id.regular_collection_void).Click += (s, e) => _viewModel.VoidTransactionRequested();

            FindViewById<Button>(Resource.Id.regular_collection_non_cash).Click += (s, e) =>
            {
                var intent = new Intent(this, typeof(NonCashOptionsDetailsActivity));
                new NonCashOptionsBundle(intent).Bundle(_viewModel.NonCashOptions);
                StartActivityForResult(intent, IntentConstants.NonCashOptionsDetails_ACTIVITY);
            };

            FindViewById<Button>(Resource.Id.regular_collection_pay_day).Click += (s, e) =>
            {
                var intent = new Intent(this, typeof(UpdatePagePayDayActivity));
                // The pay day screen receives the page's whole search result model.
                new SearchResultBundler(intent).Bundle(_viewModel.Model);
                StartActivityForResult(intent, IntentConstants.UPDATE_PAGE_PAYDAY_ACTIVITY);
            };

            FindViewById<Button>(Resource.Id.regular_collection_epayment).Click += (s, e) =>
            {
                var intent = new Intent(this, typeof(EPaymentActivity));
                intent.PutExtra(EXTRA_EPAYMENT_JSON, _viewModel.GetEPaymentJsonData());
                StartActivityForResult(intent, IntentConstants.E_PAYMENT_ACTIVITY);
            };
        }

        /// <summary>
        /// A new adapter is set on every change, because the view model may hold a new policy list
        /// and the selection and expected months depend on the pay mode.
        /// </summary>
        void bindPolicyList()
        {
            _policyList.Adapter = new PolicyListAdapter(
                this,
                Resource.Layout.policy_list_item,
                Resource.Id.txtPolicyHolderName,
                _viewModel.PolicyViewModels,
                _viewModel.PolicySelectionWasChanged,
                !_viewModel.PayEntirePremium,
                _viewModel.Months,
                showClientInfo);
        }

        void refreshAll()
        {
            // The rows are rebuilt first, then the text views and pay-mode controls are read from
            // the view model again.
            bindPolicyList();
            _mapper.MapFromModelAll();
        }

        /// <summary>
        /// A long click on a policy opens its client information, with the page's address; a
        /// vehicle has no pay day to change there.
        /// </summary>
        void showClientInfo(int index)
        {
            var policy = _viewModel.PolicyViewModelFor(index).Policy;
            // A long click on a vehicle policy does nothing.
            if (policy.IsAuto)
                return;
            var intent = new Intent(this, typeof(ClientInfoActivity));
            // The client screen gets a search result built from the page's agent, address and
            // number, plus this policy's own number, plan, pay day and insured details.
            new SearchResultBundler(intent).Bundle(new SearchResult
                                                       {
                                                           AgentNumber = _viewModel.AgentNumber,
                                                           CollectionAgentNumber = _viewModel.CollectionAgentNumber,
                                                           InsuredDetails = policy.InsuredDetails,
                                                           FullAddress = _viewModel.FullAddress,
                                                           PageNumber = _viewModel.PageNumber,
                                                           PolicyNumber = policy.PolicyNumber,
                                                           PolicyPlan = policy.PolicyPlan,
                                                           PayDay = policy.PayDay
                                                       });
            StartActivityForResult(intent, IntentConstants.CLIENT_INFO_ACTIVITY);
        }

        static PolicyViewModelBundler createPolicyViewModelBundler(Intent intent)
        {
            return new PolicyViewModelBundler(intent, new PolicyBundler(intent), new NonCashOptionsBundle(intent), NonCashHelper.i);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Log.Info("renrelio", "RegularCollectionActivity result {0} for request {1}", resultCode, requestCode);

            switch (requestCode)
            {
                case IntentConstants.POLICY_COLLECTION_ACTIVITY:
                    if (resultCode == Result.Ok && data != null)
                    {
                        // An Ok without data changes nothing. The refresh below runs in every
                        // case.
                        _viewModel.UpdatePolicyPayment(createPolicyViewModelBundler(data).UnBundle());
                    }
                    // A cancelled policy screen leaves the policy unselected, so the rows are
                    // redrawn from the view model.
                    refreshAll();
                    break;

                case IntentConstants.NonCashOptionsDetails_ACTIVITY:
                    if (resultCode == Result.Ok && data != null)
                    {
                        // The returned options are copied into a new list owned by the view model.
                        _viewModel.NonCashOptions = new NonCashOptionsBundle(data).UnBundle().ToList();
                    }
                    break;

                case IntentConstants.VOID_TRANSACTIONS_ACTIVITY:
                    // Only an Ok reloads the page from its source; a cancelled void screen leaves
                    // the current figures as they are.
                    if (resultCode == Result.Ok)
                    {
                        _viewModel.RefreshModel();
                        refreshAll();
                    }
                    break;

                // Both screens send back the same client info bundle. UpdateEntirePage sets the
                // pay day on every policy of the page; otherwise only the one matching number and
                // plan is changed.
                case IntentConstants.CLIENT_INFO_ACTIVITY:
                case IntentConstants.UPDATE_PAGE_PAYDAY_ACTIVITY:
                    if (resultCode == Result.Ok && data != null)
                    {
                        var clientInfoResult = new ClientInfoResultBundler(data).UnBundle();
                        if (clientInfoResult.UpdateEntirePage)
                            _viewModel.UpdatePayDayOnAllModels(clientInfoResult.PolicyPayDay);
                        else
                            _viewModel.UpdatePayDayOnModel(clientInfoResult.PolicyNumber, clientInfoResult.PolicyPlan, clientInfoResult.PolicyPayDay);
                    }
                    break;
            }
        }

        /// <summary>
        /// The caller hears Ok when a pay day changed here, so it can reload its list.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_viewModel.AnyPolicyChangePayDay)
                SetResult(Result.Ok);
            base.OnBackPressed();
        }

        protected override Dialog OnCreateDialog(int id)
        {
            // An unknown id returns null, and no dialog is shown.
            Dialog dialog = null;

            var builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DIALOG_PROCEED_WITH_COLLECT:
                    builder.SetMessage(_viewModel.CollectQuestion);
                    // Not cancelable, so the back key cannot dismiss it; only Yes or No close it.
                    builder.SetCancelable(false);
                    builder.SetNegativeButton("No", (s, e) => { });
                    builder.SetPositiveButton("Yes", (s, e) => _viewModel.Collect());
                    dialog = builder.Create();
                    break;

                case DIALOG_PROCEED_WITH_CANCEL:
                    builder.SetMessage(_viewModel.CancelQuestion);
                    builder.SetCancelable(false);
                    builder.SetNegativeButton("No", (s, e) => { });
                    // Finish without setting a result here, so the page's changes are not reported
                    // to the caller as saved.
                    builder.SetPositiveButton("Yes", (s, e) => Finish());
                    dialog = builder.Create();
                    break;

                case DIALOG_SAVE_FAILED:
                    builder.SetMessage(_viewModel.SaveFailedMessage);
                    builder.SetCancelable(false);
                    builder.SetNeutralButton("Ok", (s, e) => { });
                    dialog = builder.Create();
                    break;

                case DIALOG_SAVE_SUCCESS:
                    // The message holds this save's transaction number, so the dialog is not kept
                    // for a later save.
                    builder.SetMessage(_viewModel.SaveSuccessMessage);
                    builder.SetCancelable(false);
                    builder.SetNeutralButton("Ok", (s, e) =>
                    {
                        // Removing the dialog makes the next save build it again with its own
                        // message.
                        RemoveDialog(DIALOG_SAVE_SUCCESS);
                        SetResult(Result.Ok);
                        Finish();
                    });
                    dialog = builder.Create();
                    break;
            }

            return dialog;
        }
    }
}
