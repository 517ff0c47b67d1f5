namespace SyraRix.ViewModels
{
    using IxbeRo.Sync;

    /// <summary>
    /// Exposes the sync settings to the settings screen.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, ISettingsViewModel
    {
        public SyncSettings SyncSettings { get; private set; }

        public SettingsViewModel(SyncSettings syncSettings)
        {
            SyncSettings = syncSettings;
        }
    }
}
