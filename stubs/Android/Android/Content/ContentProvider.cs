// Part of the plain stand-in of the Android framework: content providers, the resolver that hands calls to them, and content values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Database;
using Android.OS;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    // Names the authorities a provider serves; the device finds attributed providers in the app assembly.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities)
        {
            Authorities = authorities;
        }

        public string[] Authorities { get; }

        public string Name { get; set; }

        public bool Exported { get; set; }
    }

    public abstract class ContentProvider : Java.Lang.Object
    {
        public Context Context { get; private set; }

        internal void Attach(Context context)
        {
            Context = context;
            OnCreate();
        }

        public abstract bool OnCreate();

        public abstract ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        public abstract Uri Insert(Uri uri, ContentValues values);

        public abstract int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs);

        public abstract int Delete(Uri uri, string selection, string[] selectionArgs);

        public abstract string GetType(Uri uri);

        public virtual int BulkInsert(Uri uri, ContentValues[] values)
        {
            foreach (var value in values)
                Insert(uri, value);
            return values.Length;
        }
    }

    public abstract class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new DeviceContentResolver();

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, ContentProvider> _providers = new Dictionary<string, ContentProvider>();
        private static readonly List<(Uri Uri, bool Descendants, ContentObserver Observer)> _observers = new List<(Uri, bool, ContentObserver)>();

        internal static void RegisterProvider(string authority, ContentProvider provider)
        {
            lock (_lock)
                _providers[authority] = provider;
            provider.Attach(Android.App.Application.Context);
        }

        internal static void Reset()
        {
            lock (_lock)
            {
                _providers.Clear();
                _observers.Clear();
            }
        }

        // A registered provider, else one the app declares by attribute or in its manifest; created and attached on first use.
        private static ContentProvider ProviderFor(Uri uri)
        {
            var authority = uri?.Authority ?? throw new Java.Lang.IllegalArgumentException("Unknown URI " + uri);
            ContentProvider provider;
            lock (_lock)
                _providers.TryGetValue(authority, out provider);
            if (provider != null)
                return provider;
            var type = FindProviderType(authority);
            if (type == null)
                throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
            provider = (ContentProvider)Activator.CreateInstance(type);
            RegisterProvider(authority, provider);
            return provider;
        }

        private static System.Type FindProviderType(string authority)
        {
            var assembly = Android.App.Device.AppAssembly;
            if (assembly == null)
                return null;
            foreach (var type in Android.App.Device.AppTypes())
            {
                var attribute = type.GetCustomAttribute<ContentProviderAttribute>();
                if (attribute != null && attribute.Authorities != null && attribute.Authorities.Contains(authority) && typeof(ContentProvider).IsAssignableFrom(type))
                    return type;
            }
            var manifest = Android.App.Device.Manifest;
            var android = (XNamespace)"http://schemas.android.com/apk/res/android";
            var entry = manifest?.Descendants("provider").FirstOrDefault(p => ((string)p.Attribute(android + "authorities") ?? "").Split(';').Contains(authority));
            var name = (string)entry?.Attribute(android + "name");
            if (name == null)
                return null;
            if (name.StartsWith("."))
                name = Android.App.Device.PackageName + name;
            return Android.App.Device.AppTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
        }

        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // A file URI answers a one-row cursor here, while Android's resolver gives null for a
            // scheme other than content.
            if (uri.Scheme == "file")
                return FileQuery(uri, projection);
            // An unknown authority throws here, while Android's Query gives null.
            return ProviderFor(uri).Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        // The device's media store: a file URI answers its own path as the _data column.
        private static ICursor FileQuery(Uri uri, string[] projection)
        {
            var columns = projection ?? new[] { "_data" };
            var cursor = new MatrixCursor(columns);
            cursor.AddRow(columns.Select(c => c == "_data" ? (object)uri.Path : null).ToArray());
            return cursor;
        }

        public Uri Insert(Uri url, ContentValues values) => ProviderFor(url).Insert(url, values);

        public int BulkInsert(Uri url, ContentValues[] values) => ProviderFor(url).BulkInsert(url, values);

        public int Update(Uri uri, ContentValues values, string where, string[] selectionArgs) => ProviderFor(uri).Update(uri, values, where, selectionArgs);

        public int Delete(Uri url, string where, string[] selectionArgs) => ProviderFor(url).Delete(url, where, selectionArgs);

        public string GetType(Uri url) => ProviderFor(url).GetType(url);

        public void RegisterContentObserver(Uri uri, bool notifyForDescendents, ContentObserver observer)
        {
            lock (_lock)
                _observers.Add((uri, notifyForDescendents, observer));
        }

        public void UnregisterContentObserver(ContentObserver observer)
        {
            lock (_lock)
                _observers.RemoveAll(o => o.Observer == observer);
        }

        // Observers of the URI, its ancestors (when they asked for descendants) and its descendants hear of the change on the UI thread.
        public void NotifyChange(Uri uri, ContentObserver observer)
        {
            List<ContentObserver> targets;
            var changed = uri.ToString().TrimEnd('/');
            lock (_lock)
                targets = _observers.Where(o =>
                {
                    var observed = o.Uri.ToString().TrimEnd('/');
                    return observed == changed || changed.StartsWith(observed + "/") && o.Descendants || observed.StartsWith(changed + "/");
                }).Select(o => o.Observer).Distinct().ToList();
            foreach (var target in targets)
            {
                if (target == observer && !target.DeliverSelfNotifications())
                    continue;
                var selfChange = target == observer;
                Android.App.Device.Post(() => target.DispatchChange(selfChange, uri));
            }
        }

        private sealed class DeviceContentResolver : ContentResolver
        {
        }
    }

    public class ContentUris : Java.Lang.Object
    {
        public static long ParseId(Uri contentUri)
        {
            var last = contentUri.LastPathSegment;
            // A last segment that is not a number throws FormatException here, while Android
            // throws NumberFormatException.
            return last == null ? -1 : long.Parse(last);
        }

        public static Uri WithAppendedId(Uri contentUri, long id) => Uri.WithAppendedPath(contentUri, id.ToString());
    }

    public sealed class ContentValues : Java.Lang.Object, IParcelable
    {
        private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

        public ContentValues()
        {
        }

        public ContentValues(ContentValues from)
        {
            _values.AddRange(from._values);
        }

        private void Set(string key, object value)
        {
            var index = _values.FindIndex(p => p.Key == key);
            if (index >= 0)
                _values[index] = new KeyValuePair<string, object>(key, value);
            else
                _values.Add(new KeyValuePair<string, object>(key, value));
        }

        public void Put(string key, string value) => Set(key, value);
        public void Put(string key, sbyte value) => Set(key, value);
        public void Put(string key, short value) => Set(key, value);
        public void Put(string key, int value) => Set(key, value);
        public void Put(string key, long value) => Set(key, value);
        public void Put(string key, float value) => Set(key, value);
        public void Put(string key, double value) => Set(key, value);
        public void Put(string key, bool value) => Set(key, value);
        public void Put(string key, byte[] value) => Set(key, value);
        public void PutNull(string key) => Set(key, null);

        public void PutAll(ContentValues other)
        {
            foreach (var pair in other._values)
                Set(pair.Key, pair.Value);
        }

        public bool ContainsKey(string key) => _values.Any(p => p.Key == key);

        public object Get(string key) => _values.FirstOrDefault(p => p.Key == key).Value;

        public string GetAsString(string key) => Get(key) is object value ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;

        /// <summary>
        /// Convert rounds a double to the nearest even number (2.5 gives 2, 2.7 gives 3), turns a
        /// bool into 1 or 0, and throws on a non-numeric string. Android truncates (2.7 gives 2)
        /// and gives null for a bool or such a string.
        /// </summary>
        public int? GetAsInteger(string key) => Get(key) is object value && !(value is byte[]) ? Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : (int?)null;

        public long? GetAsLong(string key) => Get(key) is object value && !(value is byte[]) ? Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture) : (long?)null;

        public void Remove(string key) => _values.RemoveAll(p => p.Key == key);

        public void Clear() => _values.Clear();

        public int Size() => _values.Count;

        public ICollection<string> KeySet() => _values.Select(p => p.Key).ToList();

        internal IEnumerable<KeyValuePair<string, object>> ValueSet() => _values;

        public override string ToString() => string.Join(" ", _values.Select(p => p.Key + "=" + p.Value));
    }

    public class UriMatcher : Java.Lang.Object
    {
        public const int NoMatch = -1;

        private readonly int _rootCode;
        private readonly List<(string Authority, string[] Path, int Code)> _entries = new List<(string, string[], int)>();

        public UriMatcher(int code)
        {
            _rootCode = code;
        }

        public void AddURI(string authority, string path, int code)
        {
            var segments = string.IsNullOrEmpty(path) ? new string[0] : path.Trim('/').Split('/');
            _entries.Add((authority, segments, code));
        }

        // "#" matches a number segment, "*" any segment.
        public int Match(Uri uri)
        {
            var segments = uri.PathSegments;
            foreach (var entry in _entries)
            {
                if (entry.Authority != uri.Authority || entry.Path.Length != segments.Count)
                    continue;
                var matches = true;
                for (int i = 0; i < segments.Count && matches; i++)
                {
                    var pattern = entry.Path[i];
                    matches = pattern == "*" || pattern == "#" && segments[i].Length > 0 && segments[i].All(char.IsDigit) || pattern == segments[i];
                }
                if (matches)
                    return entry.Code;
            }
            return segments.Count == 0 && uri.Authority == null ? _rootCode : NoMatch;
        }
    }
}
