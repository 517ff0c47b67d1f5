using System;
using IxbeRo.Domain;
using IxbeRo.Sync;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Drives the main screen; it raises its events so the activity can run login, secretary checks
    /// and sync.
    /// </summary>
    public interface IMainActivityViewModel : IViewModel
    {
        event Action AgentLogin;
        event Action<bool> ValidateSecretary;
        event Action<string, bool, bool> SyncOptions;
        event Action<SyncStrategy, string> PerformSync;
        event Action UpdateUI;

        void Continue();
        void SetSyncSuccess(bool syncComplete);

        /// <summary>
        /// secLoginClicked defaults to false, so callers that omit it report a plain agent login.
        /// </summary>
        void OnLoginActivityResult(bool isCanceled, bool secLoginClicked = false);
        void OnSecretaryLoginResult(bool isCanceled, string secretaryPin = null, bool isAgentLogin = false);
        /// <summary>
        /// Three separate readiness checks covering the agent database, the agent number and the
        /// agent id.
        /// </summary>
        bool AgentDatabaseExistsAndWorksAndHasAgentNumber { get; }
        bool AgentIdHasBeenSet { get; }
        bool AgentIdIsSetAndDbExists { get; }

        string CurrentMonth { get; }

        string CurrentAgentNumber { get; }
        string CurrentAgentName { get; }

        string AppVersion { get; set; }

        Agent CurrentAgent { get; }
    }
}
