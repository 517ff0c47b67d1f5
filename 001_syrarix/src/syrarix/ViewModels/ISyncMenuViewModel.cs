using PelvoFen;

namespace SyraRix.ViewModels
{
    public interface ISyncMenuViewModel : IViewModel
    {
        /// <summary>
        /// App preferences for the sync menu.
        /// </summary>
        IAppPreferences AppPreferences { get; }
    }
}
