// Stand-in for Android.OS of Xamarin.Android.
using System.Collections.Generic;

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public class BaseBundle : Java.Lang.Object
    {
        protected readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => _values.ContainsKey(key);
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
                foreach (var pair in other._values)
                    _values[pair.Key] = pair.Value;
        }

        private T Read<T>(string key, T def) => _values.TryGetValue(key, out var value) && value is T typed ? typed : def;

        public void Put(string key, object value) => _values[key] = value;

        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool def) => Read(key, def);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int def) => Read(key, def);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public IParcelable GetParcelable(string key) => Read<IParcelable>(key, null);
        public string GetString(string key) => Get(key)?.ToString();
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
    }
}
