// Part of the plain stand-in of the Android framework: Android.Content.Context, the device's services seen from the app.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        MultiProcess = 4,
        Append = 32768
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";

        private static readonly Resources _resources = new Resources();
        private static readonly Resources.Theme _theme = new Resources.Theme();
        private static readonly AssetManager _assets = new AssetManager();
        private LayoutInflater _inflater;

        public virtual AssetManager Assets => _assets;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Context ApplicationContext => Application.Context;

        public virtual PackageManager PackageManager => DevicePackageManager.Instance;

        public virtual Resources Resources => _resources;

        public virtual Resources.Theme Theme => _theme;

        public virtual string PackageName => Device.PackageName;

        public virtual Java.IO.File FilesDir => new Java.IO.File(Device.DataFolder);

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Device.DatabasePath(name));

        /// <summary>
        /// The mode is ignored in this stub, unlike Android, which applies it to the preferences
        /// file.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService:
                    return _inflater ?? (_inflater = new LayoutInflater(this));
                case InputMethodService:
                    return new Android.Views.InputMethods.InputMethodManager();
                case WindowService:
                    return new WindowManager();
                default:
                    return null;
            }
        }

        // Broadcasts reach no receiver in the app; the device lists them with the outside intents.
        public virtual void SendBroadcast(Intent intent) => Device.RecordExternalIntent(intent);

        public virtual void StartActivity(Intent intent) => ActivityManager.StartActivity(this, intent, -1);

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(int[] attrs) => Theme.ObtainStyledAttributes(attrs);
    }

    /// <summary>
    /// No call goes to the base context in this stub, unlike Android's ContextWrapper, which passes
    /// every call on.
    /// </summary>
    public class ContextWrapper : Context
    {
        private readonly Context _base;

        protected ContextWrapper()
        {
        }

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        public virtual Context BaseContext => _base;
    }

    internal static class ContextExtensions
    {
        public static Activity AsActivity(this Context context)
        {
            while (true)
            {
                if (context is Activity activity)
                    return activity;
                if (context is ContextWrapper wrapper && wrapper.BaseContext != null && wrapper.BaseContext != context)
                    context = wrapper.BaseContext;
                else
                    return null;
            }
        }
    }
}
