// Part of the plain stand-in of the Android framework: Java.Util.
using System;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public virtual long Time { get; }

        internal DateTime ToDateTime() => _epoch.AddMilliseconds(Time).ToLocalTime();

        /// <summary>
        /// Unlike Java's Date.toString, gives no time zone before the year.
        /// </summary>
        public override string ToString() => ToDateTime().ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        private Pattern()
        {
        }
    }
}
