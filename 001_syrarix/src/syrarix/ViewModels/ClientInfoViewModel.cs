using SyraRix.Bundlers;
using IxbeRo.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRo.Repositories;
using IxbeRo.Domain.Search;
using PelvoFen;

namespace SyraRix.ViewModels
{
    public class ClientInfoViewModel : BaseViewModel
    {
        readonly SearchResultBundler _searchResultBundler;
        readonly ILogger _logger;      
        readonly SearchResult _clientInfo;
        readonly PolicyRepository _policyRepository;
        string _saveSuccessMessage;

        public Connection Connection { get; set; }

        public event Action ReadyToClose;
        public event Action ShowSaveNeededDialog;
        public event Action<bool> ShowDialogAfterSave;

        public string SaveFailedMessage { get { return "Sorry, could not save new Pay Day. Please report to IT."; } }
        public string SaveSuccessMessage { get { return _saveSuccessMessage; } }
        public string SaveQuestion { get { return "Policy Pay Day has changed. Do you want to save it?"; } }
        public SearchResult ClientInfo { get { return _clientInfo; } }

        public ClientInfoViewModel(
            Connection connection,
            PolicyRepository policyRepository,
            SearchResultBundler searchResultBundler,
            ILogger logger
        )
        {
            Connection = connection;
            _policyRepository = policyRepository;
            _searchResultBundler = searchResultBundler;
            _logger = logger;

            // The client is unbundled once. PayDay edits change this same instance, which
            // SavePayDay then writes.
            _clientInfo = _searchResultBundler.UnBundle();
        }

        /// <summary>
        /// Gives 58 options: 1 to 30, then four groups of seven negatives. Each group is sorted as
        /// strings, so -17..-11 comes out as "-11", "-12" … "-17". A new list is built on every
        /// read.
        /// </summary>
        public IEnumerable<string> PayDayOptions
        {
            get
            {
                var options = new List<string>();
                options.AddRange(Enumerable.Range(1, 30).Select(i => i.ToString()));
                options.AddRange(Enumerable.Range(-17, 7).Select(i => i.ToString()).OrderBy(i => i.ToString()));
                options.AddRange(Enumerable.Range(-27, 7).Select(i => i.ToString()).OrderBy(i => i.ToString()));
                options.AddRange(Enumerable.Range(-37, 7).Select(i => i.ToString()).OrderBy(i => i.ToString()));
                options.AddRange(Enumerable.Range(-47, 7).Select(i => i.ToString()).OrderBy(i => i.ToString()));

                return options;
            }
        }
        
        /// <summary>
        /// Logs, writes the current PayDay, then raises the result event. The success message is
        /// set only on success, so after a failure it keeps the previous value, or null if no save
        /// has succeeded yet.
        /// </summary>
        public void SavePayDay()
        {
            _logger.Info("renrelio", "about to update pay day (Policy: {0} Plan: {1}, Pay Day: {2})", ClientInfo.PolicyNumber, ClientInfo.PolicyPlan, ClientInfo.PayDay);

            var isSuccessful = _policyRepository.UpdatePayDay(
                ClientInfo.PolicyNumber,
                ClientInfo.PolicyPlan,
                ClientInfo.PayDay
            );

            _logger.Info("renrelio", "update to pay day success = {0}", isSuccessful);
            if (isSuccessful)
            {
                _saveSuccessMessage = string.Format("Policy Pay Day saved successfully. (new Pay Day = {0})", ClientInfo.PayDay);
            }

            ShowDialogAfterSave.RaiseIfNotNull(isSuccessful);
        }

        public void ShowSaveNeeded()
        {
            ShowSaveNeededDialog.RaiseIfNotNull();
        }
    }
}
