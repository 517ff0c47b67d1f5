using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using SyraRix.Bundlers;
using SyraRix.Utils;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;
using IxbeRo.Domain;
using PelvoFen;
using TinyIoC;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// The search screen: binds the filters of SearchActivityViewModel and opens the results screen
    /// with the criteria it builds.
    /// </summary>
    [Activity(Label = "RenreLio - Search", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SearchActivity : BaseActivity<SearchActivityViewModel>
    {
        private readonly ControlModelMapper _mapper = new ControlModelMapper();
        private bool _isDistrictManager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Search);

            // District managers (third character of the agent number '0') search for any agent of
            // the district; an agent searches his own pages.
            var agentId = TinyIoCContainer.Current.Resolve<IAppPreferences>().getAgentID();
            // A null id, or one shorter than three characters, never counts as a district manager.
            _isDistrictManager = agentId != null && agentId.Length > 2 && agentId[2] == '0';

            // Subscribe before any control can start a search.
            this._viewModel.ShowResults += showResults;

            // Input filters, then the control maps, then the model values pushed into the
            // controls. The push needs every map in place.
            setFilters();
            createControlMap();
            _mapper.MapFromModelAll();

            FindViewById<Button>(Resource.Id.search_btn_search).Click += (s, e) => this._viewModel.SearchClicked();
            FindViewById<Button>(Resource.Id.search_btn_reset).Click += (s, e) =>
            {
                this._viewModel.Reset();
                // Reset changes only the view model, so the controls are refilled from it.
                _mapper.MapFromModelAll();
            };
        }

        private void setFilters()
        {
            // SetFilters replaces the field's whole filter array, including any length limit set
            // in the layout.
            FindViewById<EditText>(Resource.Id.search_txt_name).SetFilters(new IInputFilter[] { this._viewModel.PersonNameInputFilter });
            FindViewById<EditText>(Resource.Id.search_txt_last_name).SetFilters(new IInputFilter[] { this._viewModel.PersonNameInputFilter });
            FindViewById<EditText>(Resource.Id.search_txt_page_number).SetFilters(new IInputFilter[] { this._viewModel.NumbersOnlyFilter });
            FindViewById<EditText>(Resource.Id.search_txt_policy_number).SetFilters(new IInputFilter[] { this._viewModel.AlphaNumericFilter });
        }

        private void createControlMap()
        {
            _mapper.Clear();
            var builder = new MappedControlBuilder(this, _mapper);

            builder.AddSpinner(
                Resource.Id.search_spn_agent,
                CreateSpinnerArrayAdapter(this._viewModel.AgentNumbers),
                () => this._viewModel.AgentNumber,
                v => this._viewModel.AgentNumber = v,
                () => _isDistrictManager);

            builder.AddEditText(Resource.Id.search_txt_name, () => this._viewModel.Name, v => this._viewModel.Name = v, () => true);
            builder.AddEditText(Resource.Id.search_txt_last_name, () => this._viewModel.LastName, v => this._viewModel.LastName = v, () => true);
            builder.AddEditText(Resource.Id.search_txt_page_number, () => this._viewModel.PageNumber, v => this._viewModel.PageNumber = v, () => true);
            builder.AddEditText(Resource.Id.search_txt_policy_number, () => this._viewModel.PolicyNumber, v => this._viewModel.PolicyNumber = v, () => true);

            addPolicyStatusSpinner();

            builder.AddSpinner(
                Resource.Id.search_spn_paid_status,
                CreateSpinnerArrayAdapter(this._viewModel.PaidStatusList),
                () => this._viewModel.PaidStatusText,
                v => this._viewModel.PaidStatusText = v,
                () => true);
            builder.AddSpinner(
                Resource.Id.search_spn_results_by,
                CreateSpinnerArrayAdapter(this._viewModel.ResultsByList),
                () => this._viewModel.ResultsByString,
                v => this._viewModel.ResultsByString = v,
                () => true);
            builder.AddSpinner(
                Resource.Id.search_spn_last_issue_only,
                CreateSpinnerArrayAdapter(this._viewModel.YesNoList),
                () => this._viewModel.LastIssueOnlyString,
                v => this._viewModel.LastIssueOnlyString = v,
                () => true);
            builder.AddSpinner(
                Resource.Id.search_spn_reversals_only,
                CreateSpinnerArrayAdapter(this._viewModel.YesNoList),
                () => this._viewModel.ReversalOnlyString,
                v => this._viewModel.ReversalOnlyString = v,
                () => true);

            // Turning the pay days off puts both bounds back to 1, so the whole screen is refreshed.
            builder.AddCheckBox(
                Resource.Id.search_chk_use_pay_days,
                () => this._viewModel.UsePayDates,
                v =>
                {
                    this._viewModel.UsePayDates = v;
                    _mapper.MapFromModelAll();
                });
            builder.AddSpinner(
                Resource.Id.search_spn_min_pay_day,
                CreateSpinnerArrayAdapter(this._viewModel.PayDayOptions, Resource.Layout.PayDayCustomDropdown),
                () => this._viewModel.MinPayDay.ToString(),
                v => this._viewModel.MinPayDay = byte.Parse(v),
                () => this._viewModel.UsePayDates);
            builder.AddSpinner(
                Resource.Id.search_spn_max_pay_day,
                CreateSpinnerArrayAdapter(this._viewModel.PayDayOptions, Resource.Layout.PayDayCustomDropdown),
                () => this._viewModel.MaxPayDay.ToString(),
                v => this._viewModel.MaxPayDay = byte.Parse(v),
                () => this._viewModel.UsePayDates);
        }

        /// <summary>
        /// The status spinner shows the coloured status rows, so it is mapped by position in the
        /// view model's status list rather than through an ArrayAdapter.
        /// </summary>
        private void addPolicyStatusSpinner()
        {
            var statuses = this._viewModel.GetPolicyStatusList();
            var adapter = new PolicyStatusSpinnerAdapter(statuses, this);
            var spinner = FindViewById<Spinner>(Resource.Id.search_spn_policy_status);
            spinner.Adapter = adapter;

            var map = new ControlMap<Spinner>(spinner)
            {
                MapFromValueAct = () =>
                {
                    // FindIndex gives -1 when the model's text is not in the list, and the
                    // selection is then left as it is.
                    var position = statuses.FindIndex(x => x.StatusText == this._viewModel.PolicyStatusText);
                    // Selecting only on a change avoids writing the same position back and firing
                    // selection handling again.
                    if (position >= 0 && position != spinner.SelectedItemPosition)
                        spinner.SetSelection(position);
                },
                MapToValueAct = () =>
                {
                    var current = adapter.GetItemAtPosition(spinner.SelectedItemPosition).StatusText;
                    // Android also reports the first selection on its own; the comparison keeps an
                    // unchanged status from being set again.
                    if (current != this._viewModel.PolicyStatusText)
                        this._viewModel.PolicyStatusText = current;
                }
            };
            // Every selection, including the one Android reports on its own, is written back
            // through the map.
            spinner.ItemSelected += (s, e) => map.MapToValue();
            _mapper.Add(map);
        }

        private void showResults(SearchCriteria criteria)
        {
            var resultsIntent = new Intent(this, typeof(ResultsActivity));
            new SearchCriteriaBundler(resultsIntent).Bundle(criteria);
            // No result is requested from the results screen.
            StartActivity(resultsIntent);
        }
    }
}
