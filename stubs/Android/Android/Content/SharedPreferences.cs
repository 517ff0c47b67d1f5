// Part of the plain stand-in of the Android framework: shared preferences, kept as Android's XML files in the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        ISharedPreferencesEditor Clear();

        bool Commit();

        void Apply();
    }

    // One instance per file name; values are read once and written back on every commit.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> _instances = new Dictionary<string, SharedPreferences>();
        private readonly object _lock = new object();
        private readonly string _path;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private SharedPreferences(string path)
        {
            _path = path;
            Load();
        }

        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Android.App.Device.DataFolder, "shared_prefs", name + ".xml");
            lock (_instances)
            {
                if (!_instances.TryGetValue(path, out var preferences))
                    _instances[path] = preferences = new SharedPreferences(path);
                return preferences;
            }
        }

        internal static void Reset()
        {
            lock (_instances)
                _instances.Clear();
        }

        private void Load()
        {
            if (!File.Exists(_path))
                return;
            foreach (var element in XDocument.Load(_path).Root.Elements())
            {
                var name = (string)element.Attribute("name");
                var value = (string)element.Attribute("value");
                // Other elements, such as Android's string sets, are skipped here and so vanish on
                // the next save.
                switch (element.Name.LocalName)
                {
                    case "string": _values[name] = element.Value; break;
                    case "int": _values[name] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "long": _values[name] = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "float": _values[name] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "boolean": _values[name] = bool.Parse(value); break;
                }
            }
        }

        private void Save()
        {
            var root = new XElement("map");
            foreach (var pair in _values.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                switch (pair.Value)
                {
                    case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
                    case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)))); break;
                    case long l: root.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)))); break;
                    case float f: root.Add(new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)))); break;
                    case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(_path);
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_lock)
                    return new Dictionary<string, object>(_values);
            }
        }

        public bool Contains(string key)
        {
            lock (_lock)
                return _values.ContainsKey(key);
        }

        // A value stored with another type fails as Android's ClassCastException does.
        private T Read<T>(string key, T defValue)
        {
            lock (_lock)
            {
                if (!_values.TryGetValue(key, out var value))
                    return defValue;
                if (value is T typed)
                    return typed;
                throw new InvalidCastException($"Preference '{key}' holds a {value.GetType().Name}, not a {typeof(T).Name}");
            }
        }

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);

        public float GetFloat(string key, float defValue) => Read(key, defValue);

        public int GetInt(string key, int defValue) => Read(key, defValue);

        public long GetLong(string key, long defValue) => Read(key, defValue);

        public string GetString(string key, string defValue) => Read(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                lock (_changes)
                    _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                lock (_owner._lock)
                {
                    lock (_changes)
                    {
                        if (_clear)
                            _owner._values.Clear();
                        foreach (var change in _changes)
                        {
                            if (change.Value == null)
                                _owner._values.Remove(change.Key);
                            else
                                _owner._values[change.Key] = change.Value;
                        }
                        _changes.Clear();
                        _clear = false;
                    }
                    _owner.Save();
                }
                // A failed write throws from Save instead of giving false as Android's commit
                // does.
                return true;
            }

            /// <summary>
            /// Writes the file before returning; Android's apply updates memory at once and writes
            /// in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
