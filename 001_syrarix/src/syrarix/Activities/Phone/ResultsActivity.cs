using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using SyraRix.Adapters;
using SyraRix.Bundlers;
using SyraRix.ViewModels;
using IxbeRo.Domain.Search;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// The search results of ResultsViewModel: a tap opens the result's page for collection, and
    /// Totals shows the premium and collected totals.
    /// </summary>
    [Activity(Label = "RenreLio - Search Results", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ResultsActivity : BaseActivity<ResultsViewModel>
    {
        private ListView _resultsList;
        private ResultsListAdapter _resultsAdapter;
        private SearchResult _selectedResult;
        private bool _isXLarge;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Results);

            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            // Tablet rows show bare values under column headers; phone rows carry their own labels.
            _isXLarge = (metrics.HeightPixels >= 1024);

            FindViewById<TextView>(Resource.Id.results_txt_agent_number).Text = this._viewModel.AgentNumber;
            FindViewById<TextView>(Resource.Id.results_txt_results_by).Text = this._viewModel.ResultsBy;

            _resultsList = FindViewById<ListView>(Resource.Id.results_list);
            _resultsList.ItemClick += (s, e) =>
            {
                // The result is kept because the navigation event carries only a page number;
                // showCollection bundles this stored result.
                _selectedResult = _resultsAdapter.GetItem(e.Position);
                this._viewModel.View(_selectedResult);
            };

            FindViewById<Button>(Resource.Id.results_btn_totals).Click += (s, e) => this._viewModel.TotalsClicked();

            this._viewModel.UpdateUI += updateUI;
            this._viewModel.ReadyToNavigateToDetailsWithID += showCollection;
            this._viewModel.ShowTotals += showTotals;

            // The handlers are attached first, so the startup actions can raise UpdateUI and
            // ShowTotals.
            while (this._viewModel.StartupActions.Count > 0)
                this._viewModel.StartupActions.Dequeue().Invoke();
        }

        /// <summary>
        /// Back from the collection screen the payments may have changed, so the results are read
        /// again.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            // OnRestart does not run on the first start, only when the screen comes back from
            // being stopped.
            this._viewModel.RefreshResults();
            updateUI();
        }

        private void updateUI()
        {
            var results = this._viewModel.Results;
            _resultsAdapter = new ResultsListAdapter(this, this._viewModel.Logger, this._viewModel.ResultsByPolicy, results, _isXLarge);
            _resultsList.Adapter = _resultsAdapter;
            FindViewById<TextView>(Resource.Id.results_txt_count).Text = string.Format("{0} result(s)", results.Count);
        }

        private void showCollection(int? pageNumber)
        {
            // A null page number means nothing opens.
            if (pageNumber == null)
                return;

            var collectionIntent = new Intent(this, typeof(RegularCollectionActivity));
            new SearchResultBundler(collectionIntent).Bundle(_selectedResult);
            // No result is requested; the refresh relies on OnRestart instead.
            StartActivity(collectionIntent);
        }

        private void showTotals(ResultsStatistics statistics)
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
