using Android.Views;

namespace SyraRix.Utils.ViewMapper { 

    /// <summary>
    /// Copies state between a view and the value it is bound to.
    /// </summary>
    interface IControlMap
    {
        View View { get; }
        void MapFromEnabled();
        void MapFromValue();
        void MapFromVisible();
        void MapToValue();
    }

}
