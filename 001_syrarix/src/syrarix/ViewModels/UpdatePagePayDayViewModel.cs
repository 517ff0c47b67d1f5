namespace SyraRix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SyraRix.Bundlers;

    using IxbeRo.Domain.Search;
    using IxbeRo.Repositories;

    using PelvoFen;
    using IxbeRo.Database;

    /// <summary>
    /// Shows a client's page pay day and saves a changed pay day for every policy on that page.
    /// </summary>
    public class UpdatePagePayDayViewModel : BaseViewModel
    {
        private readonly SearchResultBundler _searchResultBundler;
        private readonly ILogger _logger;
        private readonly SearchResult _clientInfo;
        private readonly PageRepository _pageRepository;
        private string _saveSuccessMessage;

        public Connection Connection { get; set; }

        public event Action ReadyToClose;
        public event Action ShowSaveNeededDialog;
        public event Action<bool> ShowDialogAfterSave;

        public string SaveFailedMessage
        {
            get
            {
                return "Sorry, could not save new Pay Day. Please report to IT.";
            }
        }

        public string SaveSuccessMessage
        {
            get
            {
                return _saveSuccessMessage;
            }
        }

        public string SaveQuestion
        {
            get
            {
                return "Pay Day has changed. Do you want to save it?";
            }
        }

        public SearchResult ClientInfo
        {
            get
            {
                return _clientInfo;
            }
        }

        public UpdatePagePayDayViewModel(Connection connection, PageRepository pageRepository, SearchResultBundler searchResultBundler, ILogger logger)
        {
            Connection = connection;
            _pageRepository = pageRepository;
            _searchResultBundler = searchResultBundler;
            _logger = logger;
            // The client info is unbundled once at construction; SavePayDay reads its current
            // PayDay.
            _clientInfo = _searchResultBundler.UnBundle();
        }

        /// <summary>
        /// Pay days 1 to 30, matching the options on the search screen.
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

        /// <summary>
        /// Writes ClientInfo.PayDay to all policies of the page and agent, then raises
        /// ShowDialogAfterSave with the result.
        /// </summary>
        public void SavePayDay()
        {
            _logger.Info("renrelio", "about to update pay day (Page: {0} Agent: {1}, Pay Day: {2})", ClientInfo.PageNumber, ClientInfo.AgentNumber, ClientInfo.PayDay.ToString());
            var isUpdateSuccess = _pageRepository.UpdatePayDayForAllPolicies(ClientInfo.PageNumber, ClientInfo.AgentNumber, ClientInfo.PayDay);
            _logger.Info("renrelio", "update to pay day success = {0}", isUpdateSuccess.ToString());

            if(isUpdateSuccess)
            {
                // The success message is set only on success; after a failure it keeps whatever
                // value it had before.
                _saveSuccessMessage = string.Format("Page Pay Day saved successfully. (new Pay Day = {0})", ClientInfo.PayDay);
            }

            ShowDialogAfterSave.RaiseIfNotNull(isUpdateSuccess);
        }

        public void ShowSaveNeeded()
        {
            ShowSaveNeededDialog.RaiseIfNotNull();
        }
    }
}
