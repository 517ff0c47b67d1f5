namespace IxbeRo.Sync
{
    using System;
    using System.Collections.Generic;
    using Android.Util;

    /// <summary>
    /// Builds the ordered list of sync actions for a strategy and wires the UI callbacks into
    /// BootstrapService.
    /// </summary>
    public class SyncProcessEx
    {
        private readonly AgentInfo agent;

        readonly BootstrapService _bootstrapService;


        public Action<string> OnApplicationTemplatesPulled { get; set; }
        public Action MarkProcessedApplications { get; set; }
        public Action<AgentInfo> RefreshApplications { get; set; }
        public Action RemoveAllApplications { get; set; }
        public Action<AgentInfo> PullForms { get; set; }
        public Func<List<Dictionary<string, object>>> RetrieveCompletedApplications { get; set; }
        public Func<List<Dictionary<string, object>>> GetProspects { get; set; }
        public Action MarkProspectsUploaded { get; set; }

        public SyncProcessEx(AgentInfo agentInfo, BootstrapService bootstrapService)
        {
            agent = agentInfo;
            _bootstrapService = bootstrapService;
        }

        public void NotifyOnAppUpdateDownload(Action actionToTake)
        {
            _bootstrapService.AppUpdater.AppUpdateDownloaded += actionToTake;
        }

        /// <summary>
        /// Order: push, pull, agent updates, app update, then sync counter. Each call adds the
        /// event handlers again, so they fire once per call made.
        /// </summary>
        public List<Action> GetSyncTasks(SyncStrategy syncStrategy)
        {
            if (!syncStrategy.ChangeAgent)
                agent.ReloadAgentNumber(); // << FETCH AGENT FROM DATABASE BECAUSE WE'VE UPDATED LASTSYNC COLUMN SOME TIME AGO

            var tasks = new List<Action>();
            var boot = _bootstrapService;
            if (syncStrategy.DoPush)
                tasks.AddRange(boot.GetPushTasks());
            Log.Info("renrelio", string.Format("syncStrategy.ForceDownload = {0}", syncStrategy.ForceDownload));

            boot.ApplicationTemplatesPulled += OnApplicationTemplatesPulled;
            // Assigning after GetPushTasks still works, since the push actions read these
            // delegates only when they run.
            boot.RetrieveCompletedApplications = RetrieveCompletedApplications;
            boot.ApplicationsProcessed += MarkProcessedApplications;

            boot.GetProspects = GetProspects;
            boot.MarkProspectsUploaded = MarkProspectsUploaded;

            if (syncStrategy.DoPush)
            {
                    // When pushing, one action does all the pulling and skips the downloads while
                    // the server has unprocessed transactions.
                    tasks.Add(boot.GetPullTasksIfAnyWhenPushing);
            }
            else
            {
                tasks.AddRange(boot.GetPullTasksEx());
                if (syncStrategy.IsBootstrap)
                {
                    // The agent is saved before applications are cleared and forms pulled; the
                    // order matters.
                    tasks.Add(agent.SaveChanges);
                    tasks.Add(RemoveAllApplications);
                    tasks.Add(() => PullForms(agent)); // forms and applications update/insert happens here
                }
                else
                {
                    tasks.Add(() => RefreshApplications(agent));
                }
            }
            tasks.Add(boot.UpdateAgentLastSyncDate);
            tasks.Add(boot.UpdateAgentName);
            
            tasks.Add(boot.DownloadAppUpdateIfApplicable);
            tasks.Add(boot.UpdateSyncCounter);

            return tasks;
        }

    }
}
