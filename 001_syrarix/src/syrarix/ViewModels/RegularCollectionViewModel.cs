namespace SyraRix.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Bundlers;
	using Newtonsoft.Json;
	using IxbeRo;
	using IxbeRo.Database;
	using IxbeRo.Domain;
	using IxbeRo.Domain.Search;
	using IxbeRo.Repositories;
	using PelvoFen;
	using PelvoFen.Repositories;
	using PelvoFen.Services;
	using PelvoFen.Services.NewOther;
	using TinyIoC;

    /// <summary>
    /// Backs the regular collection screen for one page: lists its life and vehicle policies, keeps
    /// payment totals in step with selections, months and non-cash options, and saves the
    /// collection.
    /// </summary>
    public class RegularCollectionViewModel : BaseViewModel
    {
        private readonly IAppPreferences _prefs;
        private readonly PageRepository _pageRepository;
        private readonly PolicyRepository _policyRepository;
        private readonly VehicleRepository _vehicleRepository;
        private List<PolicyViewModel> _policyViewModels;
        private readonly SearchResult _searchResult;
        private readonly TransactionRepository _transactionRepository;
        private readonly NonRegularTransactionRepository _otherBusinRepository;
        private readonly NonCashHelper _nonCashHelper;
        private Money _collected;
        private Money _totPrem;
        private readonly RegularPaymentCalculator _calculator;
        private readonly ILogger _logger;
        private bool _payEntirePrem;
        private int _months;
        public bool AnyPolicyChangePayDay;
        private int _pageNumber;
        private string _saveSuccessMessage;

        public Connection Connection { get; set; }
		public event Action ReadyToClose;
		public event Action<bool> ShowDialogAfterSave;
		public event Action NonWriteableTextFieldsUpdated;
		public event Action<bool> ShowDialogFor;
		public event Action PolicyViewModelsChanged;
        public event Action<int> ShowPolicyCollectionScreen;
		
		public event Action<int, string> ShowVoidTransactionsScreen;

		/// <summary>
		/// The constructor unbundles the search result before RefreshModel runs, because PageNumber
		/// and AgentNumber read from it to load the page.
		/// </summary>
		public RegularCollectionViewModel(Connection connection, IAppPreferences prefs, SearchResultBundler bundle, PageRepository pageRepository, PolicyRepository policyRepository, VehicleRepository vehicleRepository, TransactionRepository transactionRepository, CurrentAgentService currentAgentService, NonRegularTransactionRepository otherBusinRepository, NonCashHelper nonCashHelper, RegularPaymentCalculator calculator, ILogger logger)
        {
            this.Connection = connection;
            _prefs = prefs;
            _pageRepository = pageRepository;
            _policyRepository = policyRepository;
            _vehicleRepository = vehicleRepository;
            _transactionRepository = transactionRepository;
            _otherBusinRepository = otherBusinRepository;
            _nonCashHelper = nonCashHelper;
            _searchResult = bundle.UnBundle();
            _calculator = calculator;
            _logger = logger;
            _currentAgentNumber = currentAgentService.CurrentAgentNumber;

            this.RefreshModel();
        }

        List<Policy> LifeAndAutoPoliciesForPage(Page page)
        {
            var lifePolcies = _policyRepository.GetPoliciesFor(page.PageID);
            var surplusPolicies = _vehicleRepository.GetPoliciesFor(page);
            // Union drops a policy that is equal in both lists, so one that counts as equal to
            // another is shown once only.
            return lifePolcies.Union(surplusPolicies).ToList();
        }

        /// <summary>
        /// Rebuilds the policy list from storage and resets the months to 1, pay-entire-premium to
        /// true and the non-cash total to zero, then recalculates.
        /// </summary>
        public void RefreshModel()
        {
            var page = _pageRepository.GetPage(this.PageNumber, this.AgentNumber);
            _fullAddress = page.FullAddress;

            var lifePolicies = this.LifeAndAutoPoliciesForPage(page);

            _policyViewModels = new List<PolicyViewModel>(lifePolicies.Count());
            int indx = 0;
            foreach (var policy in lifePolicies)
            {
                // The index is the row position, and PolicySelectionWasChanged and
                // PolicyViewModelFor use it to index _policyViewModels.
                _policyViewModels.Add(new PolicyViewModel(policy, this.PageNumber, indx++, _nonCashHelper));
                if (policy.IsPage)
                {
                    _fullName = policy.InsuredDetails.FullName;
                }
            }
            // Falls back to the search result's insured name when no policy on the page is the
            // page policy.
            _fullName = _fullName ?? _searchResult.InsuredDetails.FullName;
            _collected = page.TotalCollection;
            _totPrem = page.TotalPremium;
            _calculator.NonCashTotal = new Money(0.0f);
            _payEntirePrem = true;
            _months = 1;

            // PrimaryPolicyViewModel returns null when no policy is selected.
            if (PrimaryPolicyViewModel != null)
            {
                _nonCashHelper.SetupThreeNonCashOptions(PrimaryPolicyViewModel.NonCashOptions);

            }
            this.UpdateValues();
        }

        /// <summary>
        /// Picks the selected page policy, or else the first selected policy, and caches it; the
        /// cache is never cleared, so later selection changes do not move it.
        /// </summary>
        PolicyViewModel PrimaryPolicyViewModel
        {
            get
            {
                if (_primaryViewModel == null)
                {
                    _primaryViewModel = _policyViewModels.FirstOrDefault(pvm => pvm.Policy.IsPage && pvm.Selected)
                                        ?? _policyViewModels.FirstOrDefault(x => x.Selected);
                }
                return _primaryViewModel;
            }
        }

        void SelectUnSelectAllPolicies(bool select)
        {
            _policyViewModels.ForEach(vm =>
                                             {
                                                 vm.Selected = select;
                                                 // Deselecting also resets each policy's months to
                                                 // its minimum multiple and drops its non-cash
                                                 // options.
                                                 vm.MonthsToPay = vm.MinDLPMult;
                                                 vm.NonCashOptions.Clear();
                                             });
        }

        public List<PolicyViewModel> PolicyViewModels
        {
            get { return _policyViewModels; }
        }

        public SearchResult Model
        {
            get { return _searchResult; }
        }

        public int PageNumber
        {
            get { return _searchResult.PageNumber; }
        }

        public string AgentNumber
        {
            get { return _searchResult.AgentNumber; }
        }

        public string CollectionAgentNumber
        {
            get { return _searchResult.CollectionAgentNumber; }
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public Address FullAddress
        {
            get { return _fullAddress; }
        }

        public string PremiumString
        {
            get { return _totPrem.ToString(); }
        }

        public string CollectedString
        {
            get { return _collected.ToString(); }
        }

        public string DiscountString
        {
            get { return _calculator.Discount.ToString(); }
        }

        public string NonCashTotalString
        {
            get { return _calculator.NonCashTotal.ToString(); }
        }

        public string DiffString
        {
            get { return _calculator.AmountToPayInCash.ToString(); }
        }


        public IEnumerable<string> MonthsOptions
        {
            get { return Enumerable.Range(1, 12).Select(i => i.ToString()); }
        }

        public string SumString
        {
            get { return _calculator.Sum.ToString(); }
        }

        /// <summary>
        /// Switching the pay mode resets months and non-cash options and selects all policies or
        /// none before refreshing.
        /// </summary>
        public bool PayEntirePremium
        {
            set
            {
                _payEntirePrem = value;
                this.Reset();
                this.SelectUnSelectAllPolicies(value);
                this.RefreshUI();
            }
            get { return _payEntirePrem; }
        }

        void Reset()
        {
            _months = 1;
            _calculator.NonCashTotal = new Money(0);
            _policyViewModels.ForEach(pvm => pvm.NonCashOptions.Clear());
        }

        void UpdateValuesAndPublishUIRefeshRequest()
        {
            this.UpdateValues();
            this.NonWriteableTextFieldsUpdated.RaiseIfNotNull();
        }

        void RefreshUI()
        {
            this.UpdateValuesAndPublishUIRefeshRequest();
            this.PolicyViewModelsChanged.RaiseIfNotNull();
        }

        /// <summary>
        /// Setting months writes a new DLP onto every selected policy; unselected policies keep
        /// theirs.
        /// </summary>
        public int Months
        {
            set
            {
                _months = value;
                this.UpdateMonthsOnPolicies();
                this.RefreshUI();
            }
            get { return _months; }
        }

        /// <summary>
        /// The setter applies only to the primary policy; the non-cash total then comes from its
        /// options alone.
        /// </summary>
        public List<NonCashOption> NonCashOptions
        {
            set
            {
                if (this.PrimaryPolicyViewModel != null)
                {
                    this.PrimaryPolicyViewModel.NonCashOptions = value;
                    _calculator.NonCashTotal = this.GetPageNonCashTotal();
                    this.UpdateValuesAndPublishUIRefeshRequest();
                }
            }
            // The getter runs SetupThreeNonCashOptions on the primary policy's list, or on a new
            // one when no policy is selected, before handing it out.
            get
            {
                var options = this.PrimaryPolicyViewModel != null ? this.PrimaryPolicyViewModel.NonCashOptions : new List<NonCashOption>();
                _nonCashHelper.SetupThreeNonCashOptions(options);
                return options;
            }
        }

        public NonCashHelper NonCashHelper
        {
            get { return _nonCashHelper; }
        }

        Money GetPageNonCashTotal()
        {
            if (this.PrimaryPolicyViewModel == null)
            {
                return new Money(0);
            }
            return _nonCashHelper.GetNonCashTotal(new List<NonCashOption>[] { this.PrimaryPolicyViewModel.NonCashOptions });
        }

        void UpdateMonthsOnPolicies()
        {
            foreach (var pvm in _policyViewModels)
            {
                if (pvm.Selected)
                {
                    pvm.Policy.SetNewDLP(_months);
                }
            }
        }

        /// <summary>
        /// Selecting only opens the per-policy collection screen; totals refresh once
        /// UpdatePolicyPayment hands the edited policy back. Deselecting resets the row at once.
        /// </summary>
        public void PolicySelectionWasChanged(int indexInCollection, bool isSelected)
        {
            if (isSelected)
            {
                ShowPolicyCollectionScreen.RaiseIfNotNull(indexInCollection);
                return;
            }

            _policyViewModels[indexInCollection].Reset();
            RefreshUI();
        }

        public void UpdatePolicyPayment(PolicyViewModel policyViewModel)
        {
            if (policyViewModel == null)
            {
                _logger.Info("renrelio", "UpdatePolicyPayment => input is null");
                return;
            }

            // Matching uses PolicyViewModel.Equals, so the passed object may be a copy from the
            // policy screen.
            var vm = _policyViewModels.Where(vm1 => vm1.Equals(policyViewModel)).FirstOrDefault();
            if (vm == null)
            {
                _logger.Info("renrelio", "UpdatePolicyPayment => vm not found for {0},{1},{2}", policyViewModel.Policy.PolicyNumber,
                             policyViewModel.Policy.PolicyPlan, policyViewModel.Index);
                return;
            }

            vm.Set(policyViewModel);
            RefreshUI();
        }

        public void UpdatePayDayOnModel(string policy, string plan, int payDay)
        {
            // Policy numbers are compared after TrimEnd with an empty char array, which trims
            // trailing white space.
            var vm = _policyViewModels.FirstOrDefault(vm1
                                     => vm1.Policy.PolicyNumber.TrimEnd(new char[] { })
                                         == policy.TrimEnd(new char[] { }) &&
                                         vm1.Policy.PolicyPlan == plan);
            if (vm == null)
            {
                _logger.Info("renrelio", "UpdatePayDayOnModel => vm not found for {0}, {1}", policy, plan);
                return;
            }

            vm.Policy.PayDay = payDay;
            AnyPolicyChangePayDay = true;
            RefreshUI();
        }

        public void UpdatePayDayOnAllModels(int payDay)
        {
            _policyViewModels.ForEach(
                vm => vm.Policy.PayDay = payDay);
            // The search result is updated as well, so the page-wide pay day lasts beyond this
            // policy list.
            _searchResult.PayDay = payDay;
            AnyPolicyChangePayDay = true;
            RefreshUI();
        }

        public string GetEPaymentJsonData()
        {
            var sysDate = TinyIoCContainer.Current.Resolve<AgentRepository>().CurrentSystemMonth;
            var currentMonth = sysDate.ToShortDateString();
            var agentNumber = _prefs.getAgentID();
            var data = _policyViewModels.Where(x => x.Selected)
                .Select(
                    p =>
                    new EPaymentData(p.Policy.PolicyNumber, p.Policy.PolicyPlan,
                                     p.MonthsToPay, p.Policy.Premium.Amount,
                                     currentMonth, agentNumber));
            // Select never returns null, so an empty selection serializes as an empty JSON array.
            if (data == null) return String.Empty;
            return JsonConvert.SerializeObject(data.ToList());
        }

        /// <summary>
        /// Pay-entire-premium counts only the primary policy's non-cash options; otherwise the
        /// options of all selected policies are summed.
        /// </summary>
        void UpdateValues()
        {
            _calculator.SelectedPolicyDurations = _policyViewModels.Where(p => p.Selected)
                .Select(p => new PolicyPayment { Policy = p.Policy, Months = p.MonthsToPay });
           
            if (this.PayEntirePremium)
            {
                _calculator.NonCashTotal = this.GetPageNonCashTotal();
            }
            else
            {
                _calculator.NonCashTotal = _nonCashHelper.GetNonCashTotal(_policyViewModels.Where(x => x.Selected).Select(x => x.NonCashOptions));
            }
            
            _calculator.Calculate();
        }

        public PolicyViewModel PolicyViewModelFor(int position)
        {
            return _policyViewModels[position];
        }


        public string CollectQuestion
        {
            get { return "the monthly page premium does not match the collection amount. Continue with Collection? "; }
        }

        public string CancelQuestion
        {
            get { return "Proceed to cancelation ? "; }
        }

        public string SaveFailedMessage
        {
            get { return "Sorry, Could not create transactions. Please report to IT."; }
        }

        public string SaveSuccessMessage
        {
            get { return _saveSuccessMessage; }
        }

        private Address _fullAddress;
        private PolicyViewModel _primaryViewModel;
        private string _fullName;
        private string _currentAgentNumber;

        public void ValidateCollection()
        {
            this.ValidateCollection(true);
        }

        /// <summary>
        /// With performCollection false, this only checks that some policy is selected; the
        /// sum-versus-premium check and the save are both skipped.
        /// </summary>
        public bool ValidateCollection(bool performCollection)
        {
            if (!this.PolicyViewModels.Any(x => x.Selected))
            {
                RaiseToast("At least one policy needs to be selected", false);
                return false;
            }
            // Any gap between the calculated sum and the page premium asks the user to confirm
            // first; the plain & evaluates both sides.
            if ((!_calculator.Sum.Equals(_totPrem)) & performCollection)
            {
                ShowDialogFor.RaiseIfNotNull(true);
                return false;
            }

            
            if (performCollection)
            {
                this.Collect();
            }
            
            return true;
        }

        List<PolicyPayment> LifePaymentsToMake()
        {
            return this.PolicyViewModels.Where(x => x.Selected && x.IsLife).Select(
                p => new PolicyPayment
                         {
                             Policy = p.Policy,
                             NonCashOptions = p.NonCashOptions,
                             Months = p.MonthsToPay
                         }).ToList();
        }

        List<NewOtherDetailSavable> AutoPaymentsToMake()
        {
            return this.PolicyViewModels.Where(x => x.Selected && x.IsAuto).Select(
                p => NewOtherDetailSavable.SetupAutoPaymentFrom(
                    new PolicyPayment 
                        {
                            Policy = p.Policy,
                            NonCashOptions = p.NonCashOptions,
                            Months = p.MonthsToPay
                        }, _currentAgentNumber, this._otherBusinRepository)).ToList();
        }

        /// <summary>
        /// Life payments go through one SaveTransactionsFor call; vehicle payments are inserted one
        /// by one, and the result shown reflects only the life save.
        /// </summary>
        public void Collect()
        {
            var txDate = DateTime.Now;
            // The transaction number is fetched before the save, for the success message.
            var txNumber = _transactionRepository.GetTransactionNumber(txDate);
            var agentNumber = _prefs.getAgentID();
            var regularPaymentsToMake = LifePaymentsToMake();
            var autoPaymentsToMake = AutoPaymentsToMake();
            if (regularPaymentsToMake.Empty() && autoPaymentsToMake.Empty())
            {
                return;
            }

            var saved = _transactionRepository.SaveTransactionsFor(regularPaymentsToMake, agentNumber, _totPrem, this.PageNumber, txDate);
            foreach (var surplusTransaction in autoPaymentsToMake)
            {
                surplusTransaction.Insert();
            }

            _logger.Error("renrelio", "success = {0}", saved);
            if (saved)
            {
                _saveSuccessMessage = string.Format("Transaction# {0} saved. Collected {1}", txNumber, _calculator.Sum);
                this.ShowDialogAfterSave.RaiseIfNotNull(true);
                return;
            }
            this.ShowDialogAfterSave.RaiseIfNotNull(false);
        }


        public void VoidTransactionRequested()
        {
            // Takes the agent number from the first policy, so the page must list at least one
            // policy.
            _logger.Info("renrelio", "inside regcollect viewmodel {0},{1}", PageNumber,
                         _policyViewModels.First().Policy.AgentNumber);
            ShowVoidTransactionsScreen.RaiseIfNotNull(this.PageNumber, _policyViewModels.First().Policy.AgentNumber);
        }
    }
}
