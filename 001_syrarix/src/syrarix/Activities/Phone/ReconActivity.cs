using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using SyraRix.Adapters;
using SyraRix.Bundlers;
using SyraRix.Utils;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Reconciliation over ReconViewModel: statistics, filtered transactions and non-cash payments
    /// in tabs; a transaction opens its page for collection or its new and other business detail.
    /// </summary>
    [Activity(Label = "RenreLio - Recon", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ReconActivity : BaseActivity<ReconViewModel>
    {
        ListView _statisticsList;
        ListView _transactionsList;
        ListView _nonCashList;
        ReconTranListAdapter _transactionsAdapter;
        Button _btnStartDate;
        Button _btnEndDate;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_recon);

            // Setup() must run before any AddTab when the TabHost is found by id rather than
            // hosted by a TabActivity. The Statistics tab uses the list itself as its content,
            // while the other two use their container views.
            var tabHost = FindViewById<TabHost>(Android.Resource.Id.TabHost);
            tabHost.Setup();
            tabHost.AddTab("Statistics", Resource.Id.recon_statistics_list);
            tabHost.AddTab("Transactions", Resource.Id.recon_tab_transactions);
            tabHost.AddTab("Non Cash", Resource.Id.recon_tab_noncash);

            _statisticsList = FindViewById<ListView>(Resource.Id.recon_statistics_list);
            _nonCashList = FindViewById<ListView>(Resource.Id.recon_noncash_list);
            _transactionsList = FindViewById<ListView>(Resource.Id.recon_transactions_list);
            // The adapter is read when the click happens, because showTransactions replaces
            // _transactionsAdapter on every refresh. A captured reference would map positions onto
            // an old list.
            _transactionsList.ItemClick += (s, e) => showCollection(_transactionsAdapter.GetItem(e.Position));

            setupFilters();

            FindViewById<Button>(Resource.Id.recon_btn_totals).Click += (s, e) => this._viewModel.TotalsClicked();

            // Subscribe before the startup actions run, so that events they raise already reach
            // this screen.
            this._viewModel.UpdateUI += updateUI;
            this._viewModel.UpdateTheCurrentTab += updateTransactions;
            this._viewModel.ShowAgentSelectorSpinner += showAgentSelector;
            this._viewModel.ShowTotals += showTotals;

            // Count is checked on each pass, so every action runs once, including any queued by an
            // earlier action, and the queue ends up empty.
            while (this._viewModel.StartupActions.Count > 0)
                this._viewModel.StartupActions.Dequeue().Invoke();
        }

        void setupFilters()
        {
            // The list is copied once, so that e.Position indexes the same items the adapter
            // shows.
            var statusOptions = this._viewModel.StatusOptionList.ToList();
            var statusSpinner = FindViewById<Spinner>(Resource.Id.recon_status);
            statusSpinner.Adapter = CreateSpinnerArrayAdapter(statusOptions);
            // A spinner reports its first selection on its own; the unchanged value is not set
            // again.
            statusSpinner.ItemSelected += (s, e) =>
            {
                if (statusOptions[e.Position] != this._viewModel.StatusOption)
                    this._viewModel.StatusOption = statusOptions[e.Position];
            };

            var policyStatusAdapter = new PolicyStatusSpinnerAdapter(this._viewModel.GetPolicyStatusList(), this);
            var policyStatusSpinner = FindViewById<Spinner>(Resource.Id.recon_policy_status);
            policyStatusSpinner.Adapter = policyStatusAdapter;
            policyStatusSpinner.ItemSelected += (s, e) =>
            {
                var statusText = policyStatusAdapter.GetItemAtPosition(e.Position).StatusText;
                if (statusText != this._viewModel.PolicyStatusText)
                    this._viewModel.PolicyStatusText = statusText;
            };

            var chkUseDates = FindViewById<CheckBox>(Resource.Id.recon_use_dates);
            chkUseDates.Checked = this._viewModel.UseDates;
            chkUseDates.CheckedChange += (s, e) => this._viewModel.UseDates = e.IsChecked;

            _btnStartDate = FindViewById<Button>(Resource.Id.recon_start_date);
            // The start date is read when the button is clicked, so the picker opens on the value
            // the view model holds now.
            _btnStartDate.Click += (s, e) => pickDate(this._viewModel.StartDate, date => this._viewModel.StartDate = date);
            _btnEndDate = FindViewById<Button>(Resource.Id.recon_end_date);
            _btnEndDate.Click += (s, e) => pickDate(this._viewModel.EndDate, date => this._viewModel.EndDate = date);
            showDates();
        }

        void pickDate(DateTime current, Action<DateTime> setDate)
        {
            // DatePickerDialog takes a zero-based month while DateTime.Month runs 1 to 12. March
            // (3) is passed as 2. e.Date comes back as an ordinary DateTime.
            new DatePickerDialog(this, (s, e) =>
            {
                setDate(e.Date);
                // Moving the start past the end also moves the end.
                showDates();
            }, current.Year, current.Month - 1, current.Day).Show();
        }

        void showDates()
        {
            _btnStartDate.Text = string.Format("From: {0}", this._viewModel.StartDate.ToShortDateString());
            _btnEndDate.Text = string.Format("To: {0}", this._viewModel.EndDate.ToShortDateString());
        }

        void showAgentSelector()
        {
            FindViewById(Resource.Id.recon_agent_selector_row).Visibility = ViewStates.Visible;

            var agentSpinner = FindViewById<Spinner>(Resource.Id.recon_agent_selector);
            agentSpinner.Adapter = CreateSpinnerArrayAdapter(this._viewModel.AgentNumbers);
            // The first selection also loads the screen, since managers get no startup UpdateUI.
            agentSpinner.ItemSelected += (s, e) => this._viewModel.AgentNumber = this._viewModel.AgentNumbers[e.Position];
        }

        void updateUI()
        {
            // The view model is rebuilt first; every list and count below is read from it
            // afterwards.
            this._viewModel.UpdateReconViewModel();

            FindViewById<TextView>(Resource.Id.recon_last_sync).Text = string.Format("Last Sync: {0}", this._viewModel.LastSyncDate);
            _statisticsList.Adapter = new StatisticsListAdapter(this, Resource.Layout.recon_statistic_item, Resource.Id.txtStatLabel, this._viewModel.StatisticsList);
            _nonCashList.Adapter = new NonCashListAdapter(this, Resource.Layout.recon_noncash_item, Resource.Id.txtPayType2, this._viewModel.NonCashOptionDetailsList);
            FindViewById<TextView>(Resource.Id.recon_noncash_count).Text = string.Format("{0} non-cash payment(s)", this._viewModel.TotalNonCashCount);

            showTransactions();
        }

        void updateTransactions()
        {
            this._viewModel.UpdateCurrentTransactions();
            showTransactions();
        }

        void showTransactions()
        {
            // A new adapter and field on each refresh keep item clicks and the count on the same
            // list.
            _transactionsAdapter = new ReconTranListAdapter(this, Resource.Layout.recon_transaction_item, Resource.Id.txtDescription, this._viewModel.Transactions);
            _transactionsList.Adapter = _transactionsAdapter;
            FindViewById<TextView>(Resource.Id.recon_transactions_count).Text = string.Format("{0} transaction(s)", this._viewModel.Transactions.Count);
        }

        /// <summary>
        /// Regular payments and vehicle payments open their page for collection; other collections
        /// open their new and other business detail.
        /// </summary>
        void showCollection(PaymentTypeDetailsForRecon transaction)
        {
            if (transaction.CollectionType.IsRegularCollection)
            {
                showRegularCollection(transaction.page, transaction.Debit);
                return;
            }

            // Null means the collection is not tied to a vehicle page.
            var vehiclePageNumber = this._viewModel.GetVehicleCollectionPageNumber(transaction.CollectionId, transaction.Debit);
            if (vehiclePageNumber.HasValue)
            {
                showRegularCollection(vehiclePageNumber.Value, transaction.Debit);
                return;
            }

            var detailIntent = new Intent(this, typeof(OtherBusinessDetailActivity));
            detailIntent.PutExtra(IntentConstants.NewOtherDetailNavigator_TXN_ID_INTENT, transaction.CollectionId);
            detailIntent.PutExtra(IntentConstants.EXTRA_COLLECTION_TYPE, transaction.CollectionType.Code);
            // The detail screen then finds the signed application by the transaction's number.
            if (this._viewModel.IsNewBusinessCollection(transaction.CollectionId))
                detailIntent.PutExtra(IntentConstants.EXTRA_IS_NEW_BUSINESS_FROM_RECON, true);

            StartActivityForResult(detailIntent, IntentConstants.NewOtherDetailNavigator_RQST_CODE);
        }

        void showRegularCollection(int pageNumber, string debit)
        {
            var searchResult = this._viewModel.GetSearchResult(pageNumber, debit);
            // With no matching page the user only sees a toast, and no screen opens.
            if (searchResult == null)
            {
                Toast.MakeText(this, string.Format("Page {0} of debit {1} was not found", pageNumber, debit), ToastLength.Short).Show();
                return;
            }

            var collectionIntent = new Intent(this, typeof(RegularCollectionActivity));
            new SearchResultBundler(collectionIntent).Bundle(searchResult);
            StartActivityForResult(collectionIntent, IntentConstants.REGULAR_COLLECTION_ACTIVITY);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Payments may have been collected or voided there.
            if (requestCode == IntentConstants.REGULAR_COLLECTION_ACTIVITY || requestCode == IntentConstants.NewOtherDetailNavigator_RQST_CODE)
                updateUI();
        }

        void showTotals(ResultsStatistics statistics)
        {
            new AlertDialog.Builder(this)
                .SetTitle("Totals")
                .SetMessage(string.Format("Total Premium: {0}\nTotal Collected: {1}\nPercent: {2}",
                    statistics.TotalPremium, statistics.TotalCollected, statistics.Percent))
                .SetNeutralButton("Ok", (s, e) => { })
                .Show();
        }
    }
}
