using IxbeRo.Sync;

namespace SyraRix.ViewModels
{
    public interface ISettingsViewModel : IViewModel
    {
        /// <summary>
        /// Sync settings shown on the settings screen.
        /// </summary>
        SyncSettings SyncSettings { get; }
    }
}
