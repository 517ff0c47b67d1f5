/*
 * Binds one Android view to model values through optional delegates: value actions copy model to
 * view and view to model, and two functions decide the view's enabled state and visibility. The
 * generic subclass keeps the same view with its concrete type, so callers can reach typed members
 * without a cast.
 */
using System;
using Android.Views;

namespace SyraRix.Utils.ViewMapper
{
    internal class ControlMap<T> : ControlMap where T : View
    {
        public readonly T ViewTyped;

        public ControlMap(T view)
            : base(view)
        {
            ViewTyped = view;
        }
    }

    internal class ControlMap : IControlMap
    {
        public View View { get; private set; }

        public Func<bool> ShouldBeEnabledFunc { get; set; }

        public Func<ViewStates> ShouldHaveVisibilityFunc { get; set; }

        public Action MapFromValueAct { get; set; }

        public Action MapToValueAct { get; set; }

        public ControlMap(View v)
        {
            View = v;
        }

        public void MapFromValue()
        {
            MapFromValueAct.RaiseIfNotNull ();
        }

        public void MapToValue()
        {
            MapToValueAct.RaiseIfNotNull ();
        }

        public void MapFromEnabled()
        {
            var shouldBeEnabledFunc = ShouldBeEnabledFunc;
            if (shouldBeEnabledFunc != null)
            {
                var desiredEnabled = shouldBeEnabledFunc.Invoke ();
                // Writing only on a difference leaves a view that already matches untouched; a
                // null function leaves the state as it is.
                if (View.Enabled != desiredEnabled)
                {
                    View.Enabled = desiredEnabled;
                }
            }
        }

        public void MapFromVisible()
        {
            var shouldHaveVisibilityFunc = ShouldHaveVisibilityFunc;
            if (shouldHaveVisibilityFunc != null)
            {
                var desiredVisible = shouldHaveVisibilityFunc.Invoke ();
                // Visibility follows the same rule as MapFromEnabled.
                if (View.Visibility != desiredVisible)
                {
                    View.Visibility = desiredVisible;
                }
            }
        }
    }
}
