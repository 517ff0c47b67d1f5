using System;
using System.Collections.Generic;
using System.Linq;
using SyraRix.Bundlers;
using SyraRix.ViewModels.Transactions;
using IxbeRo.Domain;
using IxbeRo.Repositories;
using PelvoFen;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Holds an agent page's payment records split into uploaded and pending lists. Both lists stay
    /// null until UpdateViewModel runs, so call it before reading them or selecting.
    /// </summary>
    public class VoidTransactionsViewModel : BaseViewModel
    {
        private readonly BasicAgentPage _agentPage;
        private readonly ILogger _logger;
        private readonly TransactionRepository _transactionRepository;
        private readonly NonRegularTransactionRepository _vehicleTransactionRepository;
        private readonly VoidingRepository _voidingRepo;

        private List<IPageTransactionViewModel<BaseTransaction>> _pendingTransactionsForPage;

        private List<IPageTransactionViewModel<BaseTransaction>> _uploadedTransactionsForPage;

        public VoidTransactionsViewModel(PageAndAgentNumberBundler bundler, TransactionRepository transactionRepository,
            NonRegularTransactionRepository vehicleTransactionRepository, VoidingRepository voidingRepo, ILogger logger)
        {
            _transactionRepository = transactionRepository;
            _vehicleTransactionRepository = vehicleTransactionRepository;
            _voidingRepo = voidingRepo;
            _logger = logger;

            // Logged before UnBundle, because a null bundler throws on the next line.
            _logger.Info("renrelio", "is bundler null? {0}", bundler == null);

            _agentPage = bundler.UnBundle();

            // Queued for the view to run once on startup.
            StartupActions = new Queue<Action>();
            StartupActions.Enqueue(() => { UpdateUI.RaiseIfNotNull(); });
        }

        public Queue<Action> StartupActions { get; private set; }

        public event Action UpdatePendingList;
        public event Action ShowNoTransactionSelectedMessage;
        public event Action ShowNoTransactionPresentMessage;
        public event Action<bool> ShowResultMessage;
        public event Action ConfirmWithUser;
        public event Action UpdateUI;

        public void UpdateViewModel()
        {
            var regAllTransactions = _transactionRepository.GetAllTransactionsForPage(_agentPage.PageNumber,
                _agentPage.AgentNumber);

            var vehicleTransactions = _vehicleTransactionRepository.GetVehicleTransactionsForPage(_agentPage.PageNumber,
                _agentPage.AgentNumber);
           
            // Every lambda below captures this one variable, and the queries are deferred, so
            // numbers are handed out only when ToList runs. Union reads regular records first, so
            // with 3 regular and 2 vehicle records the regular ones get 0 to 2 and the vehicle
            // ones 3 and 4.
            var index = 0;

            var vehRegTrans =
                regAllTransactions.Where(x => x.UploadDate.HasValue)
                    .Select(t => new RegularPageTransactionViewModel(t, index++))
                    .Cast<IPageTransactionViewModel<BaseTransaction>>();

            var vehTrans =
                vehicleTransactions.Where(x => x.UploadDate.HasValue)
                    .Select(t => new VehiclePageTransactionViewModel(t, index++))
                    .Cast<IPageTransactionViewModel<BaseTransaction>>();

            _uploadedTransactionsForPage = vehRegTrans.Union(vehTrans).ToList();

            // The reset is only safe because the uploaded list was already built by ToList above.
            // Without it, pending numbering would continue from the uploaded count.
            index = 0;

            var vehRegTrans2 =
                regAllTransactions.Where(x => !x.UploadDate.HasValue)
                    .Select(t => new RegularPageTransactionViewModel(t, index++))
                    .Cast<IPageTransactionViewModel<BaseTransaction>>();

            var vehTrans2 =
               vehicleTransactions.Where(x => !x.UploadDate.HasValue)
                    .Select(t => new VehiclePageTransactionViewModel(t, index++))
                    .Cast<IPageTransactionViewModel<BaseTransaction>>();

            _pendingTransactionsForPage = vehRegTrans2.Union(vehTrans2).ToList();

            _logger.Info("renrelio", "alltransaction count = {0}", regAllTransactions.Count);
            _logger.Info("renrelio", "_uploadedTransactionsForPage count = {0}",
                _uploadedTransactionsForPage.Count);
            _logger.Info("renrelio", "_pendingTransactionsForPage count = {0}",
                _pendingTransactionsForPage.Count);
        }

        public BasicAgentPage AgentPage
        {
            get { return _agentPage; }
        }

        public List<IPageTransactionViewModel<BaseTransaction>> PendingTransactionsForPage
        {
            get { return _pendingTransactionsForPage; }
        }

        public List<IPageTransactionViewModel<BaseTransaction>> UploadedTransactionsForPage
        {
            get { return _uploadedTransactionsForPage; }
        }

        /// <summary>
        /// True only when exactly one pending record is selected and it offers non-cash options.
        /// </summary>
        public bool OnlyOneEligibleTransactionSelected
        {
            get
            {
                if (_pendingTransactionsForPage.Count(t => t.Selected) != 1)
                {
                    return false;
                }

                var transaction = _pendingTransactionsForPage.FirstOrDefault(t => t.Selected);

                return transaction != null && transaction.HasNonCashOptions;
            }
        }

        /// <summary>
        /// The index is a position in the pending list, not the number given to the view model.
        /// </summary>
        public void TransactionWasSelected(int index, bool selected)
        {
            _logger.Info("renrelio", "transaction {0} was {1}",
                _pendingTransactionsForPage[index].TransactionId, (selected ? "selected" : "unselected"));

            _pendingTransactionsForPage[index].Selected = selected;
        }

        public void SetupForVoiding()
        {
            // An empty list is checked first so the agent gets the no-records message rather than
            // the nothing-selected message.
            if (_pendingTransactionsForPage.Count == 0)
            {
                ShowNoTransactionPresentMessage.RaiseIfNotNull();
                return;
            }

            if (!_pendingTransactionsForPage.Any(t => t.Selected))
            {
                ShowNoTransactionSelectedMessage.RaiseIfNotNull();
                return;
            }

            ConfirmWithUser.RaiseIfNotNull();
        }

        /// <summary>
        /// Only selected pending records are voided. Each one goes to the life set or the vehicle
        /// set by its IsLife and IsAuto flags.
        /// </summary>
        public void VoidTransactions()
        {
            var vms = _pendingTransactionsForPage.Where(vm => vm.Selected).ToList();

            // The cast through object, then as, yields null when Model is not that type rather
            // than throwing.
            var lifeTransactions =
                vms.Where(vm => vm.IsLife)
                    .Select(vm => (object)vm.Model as IxbeRo.Domain.Transaction);

            var vehicleTransactions =
               vms.Where(vm => vm.IsAuto)
                    .Select(vm => (object)vm.Model as IxbeRo.Domain.NonRegularTransaction);

            var successful = _voidingRepo.VoidTransactions(_agentPage, lifeTransactions, vehicleTransactions);

            ShowResultMessage.Invoke(successful);
        }

        public void SelectAllPendingTransactions()
        {
            _pendingTransactionsForPage.ForEach(t => t.Selected = true);

            UpdatePendingList.RaiseIfNotNull();
        }

        public event Action<int> ShowNonCashDetails;

        /// <summary>
        /// Returns silently when none or several are selected, or when the one selection has no
        /// non-cash options.
        /// </summary>
        public void ShowNonCash()
        {
            if (!_pendingTransactionsForPage.Any(x => x.Selected)) return;

            if (_pendingTransactionsForPage.Count(x => x.Selected) > 1) return;

            // only continue if one transaction is selected
            var selected = _pendingTransactionsForPage.FirstOrDefault(x => x.Selected);

            if (!selected.HasNonCashOptions) return;

            // Passes the record's position in the pending list.
            ShowNonCashDetails.RaiseIfNotNull(_pendingTransactionsForPage.IndexOf(selected));
        }

        public void UnSelectAllPendingTransactions()
        {
            _pendingTransactionsForPage.ForEach(t => t.Selected = false);

            UpdatePendingList.RaiseIfNotNull();
        }
    }
}
