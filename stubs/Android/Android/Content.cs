// Stand-in for Android.Content of Xamarin.Android.
using System;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        private readonly Bundle _extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Context = context;
            Component = type;
        }

        public Context Context { get; }

        public Type Component { get; }

        public string Action { get; private set; }

        public virtual Bundle Extras => _extras;

        public virtual bool HasExtra(string name) => _extras.ContainsKey(name);

        public virtual string GetStringExtra(string name) => _extras.GetString(name);

        public virtual bool GetBooleanExtra(string name, bool def) => _extras.GetBoolean(name, def);

        public virtual int GetIntExtra(string name, int def) => _extras.GetInt(name, def);

        public virtual Intent PutExtra(string name, string value) => Put(name, value);

        public virtual Intent PutExtra(string name, bool value) => Put(name, value);

        public virtual Intent PutExtra(string name, int value) => Put(name, value);

        public virtual Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        private Intent Put(string name, object value)
        {
            _extras.Put(name, value);
            return this;
        }
    }
}
