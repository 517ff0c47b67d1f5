// Part of the plain stand-in of the Android framework: Android.Util (the log writes to standard error when ANDROID_LOG=1).
using System;
using System.Collections.Generic;
using System.Text;

namespace Android.Util
{
    public sealed class Log : Java.Lang.Object
    {
        public static bool Enabled = System.Environment.GetEnvironmentVariable("ANDROID_LOG") == "1";

        private static int Write(string level, string tag, string msg)
        {
            if (Enabled)
                Console.Error.WriteLine("{0}/{1}: {2}", level, tag, msg);
            // Always 0 here; Android returns the number of bytes written.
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
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, Format(format, args));
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoPadding = 1,
        NoWrap = 2,
        Crlf = 4,
        UrlSafe = 8,
        NoClose = 16
    }

    // Android's Base64: by default lines of 76 characters, each ended by a newline.
    public class Base64 : Java.Lang.Object
    {
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            var text = Convert.ToBase64String(input);
            if ((flags & Base64Flags.UrlSafe) != 0)
                text = text.Replace('+', '-').Replace('/', '_');
            if ((flags & Base64Flags.NoPadding) != 0)
                text = text.TrimEnd('=');
            if ((flags & Base64Flags.NoWrap) != 0 || text.Length == 0)
                return text;
            var newline = (flags & Base64Flags.Crlf) != 0 ? "\r\n" : "\n";
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i += 76)
                sb.Append(text, i, Math.Min(76, text.Length - i)).Append(newline);
            return sb.ToString();
        }

        /// <summary>
        /// flags is ignored here, so both the standard and the URL-safe alphabets are read; Android
        /// picks the alphabet from UrlSafe.
        /// </summary>
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var sb = new StringBuilder(str.Length);
            foreach (var c in str)
            {
                if (char.IsWhiteSpace(c))
                    continue;
                sb.Append(c == '-' ? '+' : c == '_' ? '/' : c);
            }
            while (sb.Length % 4 != 0)
                sb.Append('=');
            try
            {
                return Convert.FromBase64String(sb.ToString());
            }
            catch (FormatException e)
            {
                throw new Java.Lang.IllegalArgumentException("bad base-64: " + e.Message);
            }
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels;
        public int HeightPixels;
        public float Density;
        public int DensityDpi;
        public float ScaledDensity;
        public float Xdpi;
        public float Ydpi;

        internal void SetTo(DisplayMetrics other)
        {
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Density = other.Density;
            DensityDpi = other.DensityDpi;
            ScaledDensity = other.ScaledDensity;
            Xdpi = other.Xdpi;
            Ydpi = other.Ydpi;
        }
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }

        // The qualified name as written in the XML, e.g. "android:text" or "app:label".
        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceUri, string name);

        bool GetAttributeBooleanValue(string namespaceUri, string name, bool defaultValue);

        int GetAttributeIntValue(string namespaceUri, string name, int defaultValue);

        int GetAttributeResourceValue(string namespaceUri, string name, int defaultValue);
    }

    public class SparseArray : Java.Lang.Object
    {
        private readonly SortedDictionary<int, Java.Lang.Object> _values = new SortedDictionary<int, Java.Lang.Object>();

        public virtual Java.Lang.Object Get(int key) => _values.TryGetValue(key, out var value) ? value : null;

        public virtual void Put(int key, Java.Lang.Object value) => _values[key] = value;

        public virtual void Remove(int key) => _values.Remove(key);

        public virtual int Size() => _values.Count;
    }

    public class TypedValue : Java.Lang.Object
    {
        public const int TypeNull = 0;
        public const int TypeReference = 1;
        public const int TypeString = 3;

        public int Type;
        public int Data;
        public int ResourceId;
        public string String;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }
}
