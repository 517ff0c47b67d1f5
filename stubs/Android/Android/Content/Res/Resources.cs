// Part of the plain stand-in of the Android framework: Android.Content.Res (resources, configuration, assets, styled attributes).
using System;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Util;

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15
    }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout;

        internal static Configuration Current()
        {
            var metrics = Android.App.Device.Metrics;
            var widthDp = metrics.WidthPixels / metrics.Density;
            var heightDp = metrics.HeightPixels / metrics.Density;
            return new Configuration
            {
                ScreenLayout = (ScreenLayout)(SizeClass(widthDp, heightDp) + 1)
            };
        }

        // 0 small, 1 normal, 2 large, 3 xlarge, from the screen's size in dp.
        internal static int SizeClass(float widthDp, float heightDp)
        {
            var longSide = Math.Max(widthDp, heightDp);
            var shortSide = Math.Min(widthDp, heightDp);
            if (longSide >= 960 && shortSide >= 720)
                return 3;
            if (longSide >= 640 && shortSide >= 480)
                return 2;
            if (longSide >= 470 && shortSide >= 320)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// One color for all states; Android's lists choose by view state.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(Color color)
        {
            DefaultColor = color;
        }

        public virtual Color DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }

    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        public virtual DisplayMetrics DisplayMetrics
        {
            get
            {
                var metrics = new DisplayMetrics();
                metrics.SetTo(Android.App.Device.Metrics);
                return metrics;
            }
        }

        public virtual Configuration Configuration => Configuration.Current();

        public virtual string GetString(int id) => ResourceTable.GetString(id);

        public virtual string GetString(int id, params Java.Lang.Object[] formatArgs) => string.Format(JavaFormat(GetString(id)), formatArgs);

        public virtual string[] GetStringArray(int id) => ResourceTable.GetStringArray(id);

        public virtual Color GetColor(int id) => ResourceTable.ParseColor(ResourceTable.GetValue("color", id));

        public virtual ColorStateList GetColorStateList(int id) => new ColorStateList(GetColor(id));

        public virtual float GetDimension(int id) => ResourceTable.ParseDimension(ResourceTable.GetValue("dimen", id));

        /// <summary>
        /// Halves round to even and 0.4 gives 0 here; Android rounds halves away from zero and
        /// gives at least one pixel for a nonzero dimension.
        /// </summary>
        public virtual int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public virtual int GetInteger(int id) => int.Parse(ResourceTable.GetValue("integer", id));

        public virtual bool GetBoolean(int id) => bool.Parse(ResourceTable.GetValue("bool", id));

        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.ResourceDrawable(id);

        // %1$s and %d style placeholders to .NET's {0}.
        private static string JavaFormat(string format)
        {
            var index = 0;
            // Flags, width and precision are dropped, so %.2f prints like {0}, not with two
            // decimals as Java does.
            return global::System.Text.RegularExpressions.Regex.Replace(format.Replace("{", "{{").Replace("}", "}}"), @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfx%])", m =>
            {
                if (m.Groups[2].Value == "%")
                    return "%";
                var position = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : index++;
                return "{" + position + "}";
            });
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }

            // Theme attributes resolve to the framework's text appearances; others are unknown.
            public virtual bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                int style;
                switch (resid)
                {
                    case Android.Resource.Attribute.TextAppearanceMedium: style = Android.Resource.Style.TextAppearanceMedium; break;
                    case Android.Resource.Attribute.TextAppearanceMediumInverse: style = Android.Resource.Style.TextAppearanceMediumInverse; break;
                    default: return false;
                }
                outValue.Type = TypedValue.TypeReference;
                outValue.Data = style;
                outValue.ResourceId = style;
                return true;
            }

            /// <summary>
            /// defStyleAttr and defStyleRes are ignored: only attributes in the set get values,
            /// where Android falls back to styles and the theme.
            /// </summary>
            public virtual TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);

            public virtual TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);
        }
    }

    // The values of a styleable's attributes, read by index from the attribute set they were given in.
    public sealed class TypedArray : Java.Lang.Object
    {
        private readonly string[] _values;

        internal TypedArray(IAttributeSet set, int[] attrs)
        {
            _values = new string[attrs?.Length ?? 0];
            for (int i = 0; i < _values.Length; i++)
            {
                if (set == null || !ResourceTable.TryGetName(attrs[i], out var kind, out var name, out var framework) || kind != "attr")
                    continue;
                for (int j = 0; j < set.AttributeCount; j++)
                {
                    var qualified = set.GetAttributeName(j);
                    var colon = qualified.IndexOf(':');
                    var prefix = colon < 0 ? "" : qualified.Substring(0, colon);
                    var local = qualified.Substring(colon + 1);
                    if (local == name && (prefix == "android") == framework)
                    {
                        _values[i] = set.GetAttributeValue(j);
                        break;
                    }
                }
            }
        }

        public int Length() => _values.Length;

        public bool HasValue(int index) => index >= 0 && index < _values.Length && _values[index] != null;

        public string GetString(int index) => HasValue(index) ? ResourceTable.ResolveString(_values[index]) : null;

        public string GetText(int index) => GetString(index);

        public bool GetBoolean(int index, bool defValue) => HasValue(index) ? bool.Parse(_values[index]) : defValue;

        public int GetInt(int index, int defValue) => HasValue(index) ? int.Parse(_values[index]) : defValue;

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue) => HasValue(index) ? float.Parse(_values[index], global::System.Globalization.CultureInfo.InvariantCulture) : defValue;

        public float GetDimension(int index, float defValue) => HasValue(index) ? ResourceTable.ParseDimension(_values[index]) : defValue;

        public int GetResourceId(int index, int defValue) => HasValue(index) ? ResourceTable.ResolveReference(_values[index]) : defValue;

        public Color GetColor(int index, int defValue) => HasValue(index) ? ResourceTable.ParseColor(_values[index]) : new Color(defValue);

        public void Recycle()
        {
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        // Assets are the files of the app's Assets folder.
        public Stream Open(string fileName)
        {
            var path = Path.Combine(Android.App.Device.AppFolder ?? ".", "Assets", fileName.Replace('/', Path.DirectorySeparatorChar));
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public string[] List(string path)
        {
            var dir = Path.Combine(Android.App.Device.AppFolder ?? ".", "Assets", path ?? "");
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray() : new string[0];
        }
    }
}
