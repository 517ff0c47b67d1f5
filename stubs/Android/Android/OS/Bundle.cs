// Part of the plain stand-in of the Android framework: Android.OS bundles and parcels.
using System.Collections.Generic;

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public interface IBinder : Android.Runtime.IJavaObject
    {
    }

    public class BaseBundle : Java.Lang.Object
    {
        protected readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public int Size() => _values.Count;

        public bool IsEmpty => _values.Count == 0;

        public void Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        // A value of another type reads as the default, as on Android.
        protected T Read<T>(string key, T def) => _values.TryGetValue(key, out var value) && value is T typed ? typed : def;

        public override string ToString() => "Bundle[" + string.Join(", ", System.Linq.Enumerable.Select(_values, p => p.Key + "=" + p.Value)) + "]";
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public void PutAll(Bundle other)
        {
            if (other != null)
                foreach (var pair in other._values)
                    _values[pair.Key] = pair.Value;
        }

        internal void Put(string key, object value) => _values[key] = value;

        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool def) => Read(key, def);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int def) => Read(key, def);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long def) => Read(key, def);
        public float GetFloat(string key) => Read(key, 0f);
        public float GetFloat(string key, float def) => Read(key, def);
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double def) => Read(key, def);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public IParcelable GetParcelable(string key) => Read<IParcelable>(key, null);
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string def) => Read(key, def);
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        public void PutStringArray(string key, string[] value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;
        public void PutBundle(string key, Bundle value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
    }
}
