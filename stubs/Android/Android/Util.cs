// Stand-in for Android.Util of Xamarin.Android: the log writes to standard error.
using System;

namespace Android.Util
{
    public sealed class Log : Java.Lang.Object
    {
        public static bool Enabled = Environment.GetEnvironmentVariable("ANDROID_LOG") == "1";

        private static int Write(string level, string tag, string msg)
        {
            if (Enabled)
                Console.Error.WriteLine("{0}/{1}: {2}", level, tag, msg);
            return 0;
        }

        private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, Format(format, args));
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, Format(format, args));
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
    }
}
