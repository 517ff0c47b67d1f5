using SyraRix.Utils.IntentFilters;
using IxbeRo.Sync;
using PelvoFen;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Data the screen for changing the current agent needs.
    /// </summary>
    public interface IChangeAgentViewModel : IViewModel
    {
        IAppPreferences AppPreferences { get; }
        AgentInfo AgentInfo { get; }
        INumbersOnly NumbersOnlyFilter { get; }
        SyncSettings SyncSettings { get; }
    }
}
