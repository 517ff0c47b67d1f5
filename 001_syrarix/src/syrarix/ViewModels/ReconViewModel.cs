using System;
using System.Collections.Generic;
using System.Linq;

using IxbeRo.Repositories;
using IxbeRo.Domain;
using IxbeRo.Domain.Recon;
using IxbeRo.Domain.Statistics;
using PelvoFen;
using IxbeRo.Domain.Search;

namespace SyraRix.ViewModels
{
	public class ReconViewModel : BaseViewModel
	{
		public ReconViewModel (AgentRepository agentRepository, ReconStatistics statGenerator, TransactionRepository transactionRepository, NonRegularTransactionRepository nonRegularTransactionRepository, 
		                       ReconRepository reconRepository, SearchRepository searchRepository, ILogger logger, IAppPreferences preferences)
		{
			this._statGenerator = statGenerator;
			this._transactionRepository = transactionRepository;
			this._nonRegularTransactionRepository = nonRegularTransactionRepository;
			this._reconRepository = reconRepository;
			this._searchRepository = searchRepository;
			this._logger = logger;
			this._preferences = preferences;
			this._agentRepository = agentRepository;

			this._logger.Info("reconviewmodel ctor before setting up all the lists ");

			_startDate = DateTime.Now.AddDays(-1);
			_endDate = DateTime.Now;
			
			var allAgents = GetAllAgents();
			
			// An empty but non-null result passes this check. First() below then throws
			// InvalidOperationException.
			if (allAgents == null) {
				throw new ApplicationException("At least one agent needs to be present");
			}
			
			// With several agents, "All" is put first so it becomes the default selection. Union
			// also drops duplicate agent numbers. A single agent gets no "All" entry.
			if (allAgents.Count() > 1) {
				AgentNumbers = (from iter in (new string[] { "All" }.AsEnumerable().Union((from x in allAgents select x.AgentNumber))) select iter).ToArray();
			} else {
				AgentNumbers = (from x in allAgents select x.AgentNumber).ToArray();
			}
			
			// This assigns the field, not the property, so the initial "All" is kept as is, and no
			// UpdateUI is raised while the constructor runs.
			_agentNumber = AgentNumbers.First();
			
			_policyStatuses = PolicyStatus.StatusList;
			
			StatusOptionList = (from x in ReconStatus.StatusList select x.Text);
			
			PolicyStatusList = (from x in _policyStatuses select x.StatusText).ToList();
			
			_statusOption = StatusOptionList.First();
			_selectedPolicyStatus = _policyStatuses.First();
			
			this._logger.Info("reconviewmodel ctor before setting firsts ");

			// The view drains this queue once it is ready. Managers are shown the agent spinner
			// first. Other users get an immediate UI refresh.
			StartupActions = new Queue<Action>();
			
			if (IsCurrentUserADistrictManager) {
				StartupActions.Enqueue(() => ActionEx.RaiseIfNotNull(ShowAgentSelectorSpinner));
			} else {
				StartupActions.Enqueue(() => ActionEx.RaiseIfNotNull(UpdateUI));
			}
		}
		
		public event Action UpdateUI;
		public event Action UpdateTheCurrentTab;
		public event Action ShowAgentSelectorSpinner;
		public event Action<ResultsStatistics> ShowTotals;
		
		public Queue<Action> StartupActions { get; private set; }
		
		/// <summary>
		/// When true, property setters only store values and raise no UI events. This lets the view
		/// set several filters without a refresh for each one.
		/// </summary>
		public Boolean EventsDisabled { get; set; }
		
		private readonly ReconStatistics _statGenerator;
		
		private readonly TransactionRepository _transactionRepository;
		private readonly NonRegularTransactionRepository _nonRegularTransactionRepository;
		private readonly ReconRepository _reconRepository;
		private readonly SearchRepository _searchRepository;
		
		private readonly ILogger _logger;
		private readonly IAppPreferences _preferences;
		private readonly AgentRepository _agentRepository;
		
		private string _agentNumber;
		private Boolean _useDates;
		
		private List<Statistic> _statisticsList;
		private List<NonCashOptionDetails> _nonCashOptionDetailsList;
		private readonly List<PolicyStatus> _policyStatuses;
		
		private string _statusOption;
		private PolicyStatus _selectedPolicyStatus;
		private List<PaymentTypeDetailsForRecon> _paymentTypeDetailsForRecon;
		private DateTime _startDate;
		private DateTime _endDate;
		private string[] _dirtyAgentList;
		
		public List<PaymentTypeDetailsForRecon> Transactions {
			get { return _paymentTypeDetailsForRecon; }
		}
		
		public List<NonCashOptionDetails> NonCashOptionDetailsList {
			get { return _nonCashOptionDetailsList; }
		}
		
		/// <summary>
		/// This throws until UpdateReconViewModel has filled the list.
		/// </summary>
		public int TotalNonCashCount {
			get { return _nonCashOptionDetailsList.Count; }
		}
		
		public string StatusOption {
			get { return _statusOption; }
			set {
				_statusOption = value;
				_logger.Info("renrelio", "StatusOption set, about to UpdateTheCurrentTab");
				if (!EventsDisabled) ActionEx.RaiseIfNotNull(UpdateTheCurrentTab);
			}
		}
		
		public IEnumerable<string> StatusOptionList { get; private set; }
		
		public IList<string> PolicyStatusList { get; private set; }
		
		public string PolicyStatusText {
			get {
				if (_selectedPolicyStatus != null) {
					return _selectedPolicyStatus.StatusText;
				} else {
					return _policyStatuses.First().StatusText;
				}
			}
			set {
				// Text that matches no known status leaves the previous selection in place, but
				// UpdateTheCurrentTab is still raised.
				PolicyStatus tempPolicyStatus = PolicyStatus.GetPolicyStatus(value);
				if (tempPolicyStatus != null) {
					_selectedPolicyStatus = tempPolicyStatus;
				}
				
				_logger.Info("renrelio", "PolicyStatusText set, about to UpdateTheCurrentTab");
				if (!EventsDisabled) ActionEx.RaiseIfNotNull(UpdateTheCurrentTab);
			}
		}

		public List<PolicyStatus> GetPolicyStatusList() {
		return _policyStatuses;
		
		}
		
		public string AgentNumber {
			get { return _agentNumber; }
			set {
				// Choosing "All" stores an empty string, which the repositories treat as no agent
				// filter. From then on NospecificAgentChosen reads false, because the field no
				// longer holds "All".
				if ("All" != value) {
					_agentNumber = value;
				} else {
					_agentNumber = String.Empty;
				}
				
				_logger.Info("renrelio", "AgentNumber set, about to updateui");

				if (!EventsDisabled) ActionEx.RaiseIfNotNull(UpdateUI);
			}
		}
		
		public Boolean UseDates {
			get { return _useDates; }
			set {
				_useDates = value;
				if (!EventsDisabled) ActionEx.RaiseIfNotNull(UpdateTheCurrentTab);
			}
		}
		
		public DateTime StartDate {
			get { return _startDate; }
			set {
				_startDate = value;
				
				ManageDates();
				
				// Date changes trigger a refresh only when date filtering is on. The range is
				// corrected before any refresh is raised.
				if (UseDates && !EventsDisabled) ActionEx.RaiseIfNotNull(UpdateTheCurrentTab);
			}
		}
		
		public DateTime EndDate {
			get { return _endDate; }
			set {
				_endDate = value;
				
				ManageDates();
				
				if (UseDates && !EventsDisabled) ActionEx.RaiseIfNotNull(UpdateTheCurrentTab);
			}
		}
		
		/// <summary>
		/// Keeps the range ordered: when the start passes the end, the end moves to one day after
		/// the start. For example, a start of the 10th at 09:00 against an end of the 8th gives an
		/// end of the 11th at 09:00. The start is never moved.
		/// </summary>
		private void ManageDates()
		{
			if (_startDate.CompareTo(_endDate) > 0) {
				_endDate = _startDate.AddDays(1);
			}
		}
		
		/// <summary>
		/// The third character of the agent ID being "0" marks a district manager. Substring throws
		/// if the ID has fewer than three characters.
		/// </summary>
		private Boolean IsCurrentUserADistrictManager
		{
			get {
				return _preferences.getAgentID().Substring(2,1) == "0";
			}
		}
		
		public string[] AgentNumbers { get; private set; }
		
		private IEnumerable<Agent> GetAllAgents()
		{
			// This is the same district-manager test as IsCurrentUserADistrictManager, so managers
			// also get district staff in the selector.
			if (_preferences.getAgentID().Substring(2, 1) == "0") {
				return _agentRepository.GetAgentsAndStaffInDistrict();	
			} else {
				return _agentRepository.GetAgentsInDistrict();
			}
		}
		
		public List<Statistic> StatisticsList {
			get {
				return _statisticsList;
			}
		}
		
		public ReconStatistics StatGenerator {
			get {
				return _statGenerator;
			}
		}
		
		/// <summary>
		/// This is true only while the field still holds the literal "All" from the constructor. An
		/// empty agent number already passes straight through as the no-agent filter.
		/// </summary>
		private Boolean NospecificAgentChosen {
			get {
				return AgentNumber.ToLower().Equals("all");
			}
		}
		
		public string LastSyncDate {
			get {
				var dateTime = _agentRepository.GetLastSyncDateFor(AgentNumber);
				
				// DateTime.MinValue means no sync has been recorded for this agent.
				if (dateTime.Equals(DateTime.MinValue))
					return "Not Set";
				else
					return dateTime.ToString();
			}
		}
		
		/// <summary>
		/// An empty list returns zero before Aggregate is reached, because Aggregate without a seed
		/// throws on an empty sequence. Both totals depend on UpdateCurrentTransactions having
		/// filled the list first.
		/// </summary>
		private Money TotalPremiumOfFilteredTransactions {
			get {
				var runningTotal = new Money(0f);
				
				if (_paymentTypeDetailsForRecon.Count == 0)
					return runningTotal;
				
				runningTotal = runningTotal.Add((from x in _paymentTypeDetailsForRecon select x.PolicyPremium).Aggregate((Money subtotal, Money nextAmount) => subtotal.Add(nextAmount)));
				
				return runningTotal;
			}
		}
		
		private Money TotalCollectedOfFilteredTransactions {
			get {
				var runningTotal = new Money(0f);
				
				if (_paymentTypeDetailsForRecon.Count == 0)
					return runningTotal;
				
				runningTotal = runningTotal.Add((from x in _paymentTypeDetailsForRecon select x.amount).Aggregate((Money subtotal, Money nextAmount) => subtotal.Add(nextAmount)));
				
				return runningTotal;
			}
		}
		
		/// <summary>
		/// Statistics are generated and copied before the non-cash list and the transactions are
		/// reloaded. All three use the same agent filter.
		/// </summary>
		public void UpdateReconViewModel()
		{
			string agentNumber = NospecificAgentChosen ? String.Empty : AgentNumber;
			
			if (_statGenerator != null) {
				_statGenerator.AgentNumber = agentNumber;
				
				_logger.Info($"_statGenerator.AgentNumber = {agentNumber}");
				
				_statGenerator.GenerateStatistics();
				
				PopulateStatistics();
			}
			
			// Union drops non-cash entries that compare equal across the two repositories.
			_nonCashOptionDetailsList = _transactionRepository.GetNonCashDetailsSinceLastSync(agentNumber).Union (
					_nonRegularTransactionRepository.GetNonCashDetailsSinceLastSync(agentNumber)
				).ToList();
			
			_logger.Info($"non cash options count : {_nonCashOptionDetailsList.Count}");
			
			UpdateCurrentTransactions();
		}
		
		public void UpdateCurrentTransactions()
		{
			// Payments are always limited to those since the last sync. Status, policy status and
			// dates narrow them further.
			var reconCriteria = new ReconCriteria(NospecificAgentChosen ? String.Empty : AgentNumber);
			reconCriteria.PaymentOption = ReconPaymentOptions.SinceLastSync;
			
			// This round-trips through the display text, so an unset selection falls back to the
			// first policy status.
			reconCriteria.PolicyStatusChosen = PolicyStatus.GetPolicyStatus(PolicyStatusText);

            reconCriteria.Status = ReconStatus.GetStatus(StatusOption);
			reconCriteria.UseDates = UseDates;
			reconCriteria.StartDateTime = StartDate;
			reconCriteria.EndDateTime = EndDate;
			
			_paymentTypeDetailsForRecon = _reconRepository.GetTransactionsForCriteria(reconCriteria);
			
			_logger.Info($"_paymentTypeDetailsForRecon count = {_paymentTypeDetailsForRecon.Count}");
		}
		
		/// <summary>
		/// The list is rebuilt on each call, and its order here is the display order. "Percent of
		/// Total" is already a string, so it is not passed through ToString.
		/// </summary>
		private void PopulateStatistics()
		{
			_statisticsList = new List<Statistic>();
			
			_statisticsList.Add(new Statistic { Name = "Payments", Value = _statGenerator.RegularPaymentsSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Other Payments", Value = _statGenerator.OtherPaymentsSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "SRO Payments", Value = _statGenerator.SROPaymentsSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "SRO New Business", Value = _statGenerator.SRONewBusinessSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "New Business", Value = _statGenerator.NewBusinessPaymentsSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Grand Total", Value = _statGenerator.TotalSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Non Cash Total", Value = _statGenerator.NonCashTotalSinceLastUpload.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Discounts", Value = _statGenerator.DiscountTotalSinceLastUpload.ToString() });

            _statisticsList.Add(new Statistic { Name = "Cash Total", Value = _statGenerator.CashTotalSinceLastUpload.ToString() });

            _statisticsList.Add(new Statistic { Name = "Payments for Month", Value = _statGenerator.RegularPaymentsForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Other Pays for Month", Value = _statGenerator.OtherPaymentsForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "New Business for Month", Value = _statGenerator.NewBusinessPaymentsForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Total Debit", Value = _statGenerator.TotalDebitForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Percent of Total", Value = _statGenerator.PercentOfTotalForThisMonth });
			
			_statisticsList.Add(new Statistic { Name = "Total EFT", Value = _statGenerator.TotalEFTForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Total Sales", Value = _statGenerator.TotalSalesForThisMonth.ToString() });
			
			_statisticsList.Add(new Statistic { Name = "Total Even Date", Value = _statGenerator.TotalEvenDateForThisMonth.ToString() });
		}
		
		public SearchResult GetSearchResult(int pageNumber, string debit)
		{
			var searchCriteria = new SearchCriteria(debit);
			
			searchCriteria.PageNumber = pageNumber;
			
			return _searchRepository.GetFirstSearchResultFor(pageNumber, debit);
		}

		public void TotalsClicked()
		{
			// Totals cover only the transactions from the last UpdateCurrentTransactions call, not
			// the statistics.
			ActionEx.RaiseIfNotNull(ShowTotals, new ResultsStatistics (TotalPremiumOfFilteredTransactions, TotalCollectedOfFilteredTransactions));
		}
		
		public Boolean IsNewBusinessCollection(int transactionID)
		{
			return _reconRepository.IsNewBusinessCollection(transactionID);
		}
		
		public int? GetVehicleCollectionPageNumber(int collectionId, string debit)
		{
			return _reconRepository.GetVehicleCollectionPageNumber(collectionId, debit);
		}
		
		public class Statistic
		{
			public Statistic ()
			{
			}
			public string Name { get; set; }
			
			public string Value { get; set; }
		}
	}
}
