// Part of the plain stand-in of the Android framework: Android.Content.Intent and ComponentName.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            ComponentType = other.ComponentType;
            if (other._extras != null)
                _extras = new Bundle(other._extras);
        }

        // The activity class named by the intent, when it names one.
        internal System.Type ComponentType { get; private set; }

        public virtual ComponentName Component => ComponentType == null ? null : new ComponentName(Android.App.Device.PackageName, ComponentType.FullName);

        public virtual string Action { get; private set; }

        public virtual Android.Net.Uri Data { get; private set; }

        public virtual string Type { get; private set; }

        // Null until an extra is put, as on Android.
        public virtual Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public virtual bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);

        private T Get<T>(string name, T def) => _extras != null && _extras.Get(name) is T value ? value : def;

        public virtual string GetStringExtra(string name) => Get<string>(name, null);

        public virtual bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);

        public virtual int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);

        public virtual long GetLongExtra(string name, long defaultValue) => Get(name, defaultValue);

        public virtual float GetFloatExtra(string name, float defaultValue) => Get(name, defaultValue);

        public virtual double GetDoubleExtra(string name, double defaultValue) => Get(name, defaultValue);

        public virtual sbyte GetByteExtra(string name, sbyte defaultValue) => Get(name, defaultValue);

        public virtual string[] GetStringArrayExtra(string name) => Get<string[]>(name, null);

        public virtual IParcelable GetParcelableExtra(string name) => Get<IParcelable>(name, null);

        public virtual Bundle GetBundleExtra(string name) => Get<Bundle>(name, null);

        public virtual Intent PutExtra(string name, string value) => Put(name, value);

        public virtual Intent PutExtra(string name, bool value) => Put(name, value);

        public virtual Intent PutExtra(string name, int value) => Put(name, value);

        public virtual Intent PutExtra(string name, long value) => Put(name, value);

        public virtual Intent PutExtra(string name, float value) => Put(name, value);

        public virtual Intent PutExtra(string name, double value) => Put(name, value);

        public virtual Intent PutExtra(string name, sbyte value) => Put(name, value);

        public virtual Intent PutExtra(string name, string[] value) => Put(name, value);

        public virtual Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public virtual Intent PutExtra(string name, Bundle value) => Put(name, value);

        public virtual Intent PutExtras(Bundle extras)
        {
            if (extras != null)
                (_extras ?? (_extras = new Bundle())).PutAll(extras);
            return this;
        }

        public virtual Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public virtual Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public virtual Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public virtual Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public virtual Intent SetClass(Context packageContext, System.Type type)
        {
            ComponentType = type;
            return this;
        }

        // An explicit intent resolves to its class; an implicit one to the device's own handler when it has one.
        public virtual ComponentName ResolveActivity(PackageManager pm)
        {
            if (ComponentType != null)
                return Component;
            // The package manager argument is never consulted, unlike Android, which resolves
            // through it; a found handler becomes a component of package "android".
            var handler = Android.App.ActivityManager.ExternalHandler(this);
            return handler == null ? null : new ComponentName("android", handler);
        }

        private Intent Put(string name, object value)
        {
            (_extras ?? (_extras = new Bundle())).Put(name, value);
            return this;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
                parts.Add("act=" + Action);
            if (Data != null)
                parts.Add("dat=" + Data);
            if (Type != null)
                parts.Add("typ=" + Type);
            if (ComponentType != null)
                parts.Add("cmp=" + ComponentType.FullName);
            if (_extras != null)
                parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}
