namespace SyraRix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SyraRix.Utils.IntentFilters;

    using IxbeRo.Database;
    using IxbeRo.Domain;

    /// <summary>
    /// Backs the search screen: holds the entered filters and spinner selections, and turns them
    /// into a SearchCriteria when Search is clicked.
    /// </summary>
    public class SearchActivityViewModel : BaseViewModel
    {
        private readonly AgentRepository _agentRepository;

        /// <summary>
        /// When false, MinPayDay and MaxPayDay are forced to 1 and are not copied into the
        /// criteria.
        /// </summary>
        private bool _usePayDates;
        private PolicyStatus _selectedPolicyStatus;
        private readonly List<PolicyStatus> _policyStatuses;
        private readonly List<PaidStatus> _paidStatuses;
        private PaidStatus _selectedPaidStatus;

        private const string YES = "Yes";
        private const string NO = "No";
        private const string POLICY = "Policy";
        private const string PAGE = "Page";
        private SearchFor _searchFor;

        public string Name { get; set; }
        public string PageNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string LastName { get; set; }
        public byte MinPayDay { get; set; }
        public byte MaxPayDay { get; set; }

        public bool UsePayDates
        {
            get
            {
                return _usePayDates;
            }
            set
            {
                _usePayDates = value;
                if(!_usePayDates)
                {
                    MinPayDay = 1;
                    MaxPayDay = 1;
                }
            }
        }

        public IList<string> PolicyStatusList { get; private set; }

        public string PolicyStatusText
        {
            get
            {
                // With nothing selected yet, the first status in the list stands in, so the
                // spinner always has text to show.
                var text = _selectedPolicyStatus == null ? _policyStatuses.First().StatusText : _selectedPolicyStatus.StatusText;
                Android.Util.Log.Info("renrelio", "inside PolicyStatusText. text = {0}", text);
                return text;
            }
            set
            {
                Android.Util.Log.Info("renrelio", "inside policystatustext set {0}", value);
                // Text that matches no known status leaves the current selection unchanged.
                var pst = PolicyStatus.GetPolicyStatus(value);
                if(pst != null)
                {
                    _selectedPolicyStatus = pst;
                }
            }
        }

        public List<PolicyStatus> GetPolicyStatusList() => _policyStatuses;

        public string PaidStatusText
        {
            get
            {
                var paidString = _selectedPaidStatus == null ? _paidStatuses.First().StatusText : _selectedPaidStatus.StatusText;
                Android.Util.Log.Info("renrelio", "inside PaidStatusText. text = {0}", paidString);
                return paidString;
            }
            set
            {
                // Unknown text is ignored, so the previous paid status stays selected.
                var newPaidStatus = PaidStatus.GetStatusFromString(value);
                if(newPaidStatus != null)
                {
                    _selectedPaidStatus = newPaidStatus;
                }
            }
        }

        public IEnumerable<string> PaidStatusList { get; private set; }

        public IEnumerable<string> ResultsByList { get; private set; }

        public IEnumerable<string> YesNoList { get; private set; }

        /// <summary>
        /// Offers pay days 1 to 30 as strings; Enumerable.Range(1, 30) yields 1..30 inclusive.
        /// </summary>
        public IEnumerable<string> PayDayOptions
        {
            get
            {
                return
                    Enumerable.Range(1, 30)
                              .Select(i => i.ToString());
            }
        }

        public string AgentNumber { get; set; }

        public string ResultsByString
        {
            get
            {
                // Maps the search mode to the spinner text; any value other than "Page" selects
                // policy search.
                return SearchForPage ? PAGE : POLICY;
            }
            set
            {
                SearchForPage = value == PAGE;
            }
        }

        public string LastIssueOnlyString
        {
            get
            {
                return LastIssueOnly ? YES : NO;
            }
            set
            {
                // Only the exact string "Yes" sets the flag; anything else, including null, clears
                // it.
                LastIssueOnly = value == YES;
            }
        }

        public string ReversalOnlyString
        {
            get
            {
                return ReversalsOnly ? YES : NO;
            }
            set
            {
                ReversalsOnly = value == YES;
            }
        }

        public List<Agent> GetAllAgents() => _agentRepository.GetAgentsInDistrict();

        public event Action<SearchCriteria> ShowResults;

        public IEnumerable<string> AgentNumbers { get; private set; }

        public INumbersOnly NumbersOnlyFilter { get; private set; }
        public IDecimalsOnly DecimalsOnlyFilter { get; private set; }

        public IPersonNameInputFilter PersonNameInputFilter { get; set; }

        public IPersonNameInputFilter PersonNameFilter { get; private set; }
        public ICharactersAndNumbersOnlyInputFilter AlphaNumericFilter { get; private set; }

        public SearchActivityViewModel(Connection connection,
                                       AgentRepository agentRepository,
                                       INumbersOnly numbersOnlyFilter,
                                       IDecimalsOnly decimalsOnlyFilter,
                                       IPersonNameInputFilter personNameInputFilter,
                                       ICharactersAndNumbersOnlyInputFilter alphaNumericFilter)
        {
            _agentRepository = agentRepository;
            Connection = connection;

            NumbersOnlyFilter = numbersOnlyFilter;
            DecimalsOnlyFilter = decimalsOnlyFilter;
            PersonNameInputFilter = personNameInputFilter;
            AlphaNumericFilter = alphaNumericFilter;


            // The status lists must be filled before Reset runs, because Reset takes the first
            // entry of each.
            _policyStatuses = PolicyStatus.StatusList;
            PolicyStatusList = _policyStatuses.Select(x => x.StatusText).ToList();
            _paidStatuses = PaidStatus.StatusList;
            PaidStatusList = _paidStatuses.Select(x => x.StatusText);
            ResultsByList = new List<string> { POLICY, PAGE };
            YesNoList = new List<string> { NO, YES };
            // AgentNumbers must be loaded before Reset, which calls First() on it and throws if
            // the district has no agents.
            AgentNumbers = GetAllAgents().Select(x => x.AgentNumber).ToList();
            ResultsByString = ResultsByList.First();
            // Runs the setter so the pay day bounds start at 1.
            UsePayDates = false;
            Reset();
            Android.Util.Log.Info("renrelio", "end of SearchActivityViewModel constructor");
        }

        public Connection Connection { get; private set; }

        public bool LastIssueOnly { get; set; }

        public bool ReversalsOnly { get; set; }

        public bool SearchForPage
        {
            get
            {
                return _searchFor == SearchFor.Page;
            }
            set
            {
                Android.Util.Log.Info("renrelio", "searchforpage value = {0}", value);
                _searchFor = value ? SearchFor.Page : SearchFor.Policy;
            }
        }

        /// <summary>
        /// Builds the criteria from the current fields and hands it to any ShowResults subscriber.
        /// </summary>
        public void SearchClicked()
        {
            var crit = new SearchCriteria(AgentNumber);
            crit.PolicyNumber = PolicyNumber;
            if(!string.IsNullOrWhiteSpace(PageNumber))
            {
                // PageNumber is parsed with int.Parse, so non-numeric text throws here; blank text
                // leaves the criteria's page unset.
                crit.PageNumber = int.Parse(PageNumber);
            }
            if(!string.IsNullOrWhiteSpace(Name))
            {
                // Names are trimmed, and blank names are left unset rather than passed as empty
                // strings.
                crit.FirstName = Name.Trim();
            }
            if(!string.IsNullOrWhiteSpace(LastName))
            {
                crit.LastName = LastName.Trim(); 
            }
            crit.PaidStatus = _selectedPaidStatus;
            crit.StatusChosen = _selectedPolicyStatus;
            crit.LastIssueOnly = LastIssueOnly;
            crit.ReversalsOnly = ReversalsOnly;
            crit.For = _searchFor;

            crit.UsePayDates = UsePayDates;
            // Pay day bounds are copied only when the range is switched on; no check is made that
            // MinPayDay is not above MaxPayDay.
            if(UsePayDates)
            {
                crit.MinPayDay = MinPayDay;
                crit.MaxPayDay = MaxPayDay;
            }

            ShowResults.RaiseIfNotNull(crit);
        }

        /// <summary>
        /// Puts every filter back to its default: policy search, the first status of each list, the
        /// first agent, and empty text fields.
        /// </summary>
        public void Reset()
        {
            _searchFor = SearchFor.Policy;
            _selectedPolicyStatus = _policyStatuses.First();
            _selectedPaidStatus = _paidStatuses.First();
            UsePayDates = false;

            Android.Util.Log.Info("renrelio", "AgentNumbers count is {0}", AgentNumbers.Count());

            AgentNumber = AgentNumbers.First();
            Android.Util.Log.Info("renrelio", "AgentNumber is {0}", AgentNumber);

            LastIssueOnly = false;
            ReversalsOnly = false;
            PolicyNumber = string.Empty;
            PageNumber = string.Empty;
            Name = string.Empty;;
            LastName = string.Empty;
        }
    }
}
