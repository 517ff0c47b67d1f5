using System;
using Java.Util;

namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// Date fields used by AgeCriteria to build a DateTime, which requires Month to be 1 to 12.
    /// </summary>
    public class DateSetEventArgs : EventArgs
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }

        public DateSetEventArgs(int year, int month, int day)
        {
            this.Year = year;
            this.Month = month;
            this.Day = day;
        }
    }
}
