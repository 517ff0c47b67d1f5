using System;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Each Raise method fires its event only when a subscriber is attached, so calling it with no
    /// listener does nothing.
    /// </summary>
    public class BaseViewModel : IViewModel
    {
        public event Action Finish;
        protected void RaiseFinish()
        {
            Finish.RaiseIfNotNull();
        }

        public event Action<int> FinishActivity;
        protected void RaiseFinishActivity(int activityId)
        {
            FinishActivity.RaiseIfNotNull(activityId);
        }

        public event Action<string, bool> Toaster;
        protected void RaiseToast(string message, bool durationLong)
        {
            Toaster.RaiseIfNotNull(message, durationLong);
        }
    }
}
