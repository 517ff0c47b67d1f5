using SyraRix.Utils.IntentFilters;
using IxbeRo.Sync;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Holds the preferences, agent data, digits-only input filter and sync settings for the
    /// change-agent screen. Setters are private, so these references stay fixed after construction.
    /// </summary>
    public class ChangeAgentViewModel : BaseViewModel, IChangeAgentViewModel
    {
        public PelvoFen.IAppPreferences AppPreferences { get; private set; }
        public AgentInfo AgentInfo { get; private set; }
        public INumbersOnly NumbersOnlyFilter { get; private set; }
        public SyncSettings SyncSettings { get; private set; }

        public ChangeAgentViewModel(
            PelvoFen.IAppPreferences appPreferences,
            AgentInfo agentInfo,
            INumbersOnly numbersOnlyFilter,
            SyncSettings syncSettings
        )
        {
            AppPreferences = appPreferences;
            AgentInfo = agentInfo;
            NumbersOnlyFilter = numbersOnlyFilter;
            SyncSettings = syncSettings;
        }
    }
}
