namespace SyraRix.ViewModels
{
    using PelvoFen;

    /// <summary>
    /// Exposes app preferences to the sync menu screen.
    /// </summary>
    public class SyncMenuViewModel : BaseViewModel, ISyncMenuViewModel
    {
        public IAppPreferences AppPreferences
        {
            get; 
            private set;
        }

        public SyncMenuViewModel(IAppPreferences appPreferences)
        {
            AppPreferences = appPreferences;
        }
    }
}
