using System;
using System.Collections.Generic;
using System.Linq;
using SyraRix.Bundlers;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using IxbeRo.Repositories;
using PelvoFen;

namespace SyraRix.ViewModels
{
    public class ResultsViewModel : BaseViewModel
    {
        private readonly SearchRepository _searchRepository;
        public ILogger Logger { get; private set; }

        public Queue<Action> StartupActions;
        private readonly SearchCriteria _criteria;
        private List<SearchResult> _results;

        public event Action UpdateUI;

        public string ResultsBy { get; private set; }
        public bool ResultsByPolicy { get { return _criteria.For == SearchFor.Policy; } }
        public string AgentNumber { get; private set; }

        public ResultsViewModel(SearchCriteriaBundler bundle, SearchRepository searchRepository, ILogger logger)
        {
            Logger = logger;
            _searchRepository = searchRepository;
            _criteria = bundle.UnBundle();
            AgentNumber = _criteria.SelectedAgentNumber;
            ResultsBy = _criteria.For.ToString();

            StartupActions = new Queue<Action>();
            // Queued so the view can raise its first refresh once it is ready to listen.
            StartupActions.Enqueue(() => UpdateUI.RaiseIfNotNull());
            Logger.Info("end of ResultsViewModel ctor");
        }

        public event Action<int?> ReadyToNavigateToDetailsWithID;

        /// <summary>
        /// The PageNumber of the result is sent as the ID for navigation, not a transaction ID.
        /// </summary>
        public void View(SearchResult txn)
        {
            ReadyToNavigateToDetailsWithID.RaiseIfNotNull(txn == null ? null : (int?)txn.PageNumber);
        }

        public List<SearchResult> Results
        {
            get
            {
                Logger.Info("about to fetch results");
                // Results are fetched once and cached until RefreshResults replaces them.
                return _results ?? (_results = _searchRepository.GetSearchResults(_criteria));
            }
        }

        public void RefreshResults()
        {
            _results = _searchRepository.GetSearchResults(_criteria);
        }

        public event Action<ResultsStatistics> ShowTotals;

        /// <summary>
        /// Uses _results directly, so Results must have been read or RefreshResults called first,
        /// or this throws.
        /// </summary>
        public void TotalsClicked()
        {
            Money totalTotal = new Money(0);
            totalTotal = totalTotal.Add(_results
                .Select(r => _criteria.For == SearchFor.Page ? r.TotalPremium : r.Premium)
                .Aggregate(new Money(0), (Money runningTotal, Money nextAmount) => runningTotal.Add(nextAmount)));

            Money nonCashTotal = new Money(0);
            // For page searches the second total sums TotalCollection; for policy searches it
            // sums Amount. For example, amounts of 10 and 15 give 25.
            if (_criteria.For == SearchFor.Page)
            {
                nonCashTotal = nonCashTotal.Add(_results
                    .Select(r => r.TotalCollection)
                    .Aggregate(new Money(0), (Money runningTotal, Money nextAmount) => runningTotal.Add(nextAmount)));
            }
            else
            {
                nonCashTotal = nonCashTotal.Add(_results
                    .Select(r => r.Amount)
                    .Aggregate(new Money(0), (Money runningTotal, Money nextAmount) => runningTotal.Add(nextAmount)));
            }

            ShowTotals.RaiseIfNotNull(new ResultsStatistics(totalTotal, nonCashTotal));
        }
    }
}
