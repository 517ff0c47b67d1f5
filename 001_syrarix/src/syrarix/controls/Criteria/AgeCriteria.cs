using System;
using Android.Views;
using Java.Util;
using System.Json;

namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// Shows the dependent control only when the entered birth date gives an age between minAge and
    /// maxAge, both inclusive. Otherwise the control is hidden.
    /// </summary>
    public class AgeCriteria : ICriteria
    {
        private int minAge;
        private int maxAge;
        private formbuilder.controls.IControl dependency;
        private DateTime? selectedDate;

        public AgeCriteria(InputControl dependsOn, formbuilder.controls.IControl dependency, JsonValue json)
        {
            // Missing bounds default to an age range of 0 to 100.
            minAge = json.Get("minAge", 0);
            maxAge = json.Get("maxAge", 100);
            this.dependency = dependency;
            dependsOn.DataEntered += OnDataEntered;
        }

        private void OnDataEntered(object sender, EventArgs args)
        {
            // Other event types are ignored, so the visibility stays as it was.
            if (args is DateSetEventArgs)
            {
                DateSetEventArgs e = args.As<DateSetEventArgs>();
                // The Month value goes straight into DateTime, so it must be 1 to 12. A zero-based
                // month would fail or shift the date.
                selectedDate = new DateTime(e.Year, e.Month, e.Day);
                if (IsSatisfied())
                {
                    ((View)dependency).Visibility = ViewStates.Visible;
                }
                else
                {
                    ((View)dependency).Visibility = ViewStates.Gone;
                }
            }
        }

        private bool IsSatisfied()
        {
            if (selectedDate.HasValue)
            {
                var date = selectedDate.Value;
                DateTime nowDate = DateTime.Now;
                // The latest allowed birth date is now minus minAge years, and the earliest is now
                // minus maxAge years. With minAge 18, someone born after that date is too young.
                DateTime minDate = nowDate.AddYears(-1 * this.minAge);
                DateTime maxDate = nowDate.AddYears(-1 * this.maxAge);
                return date <= minDate && date >= maxDate;
            }
            return false;
        }
    }
}
