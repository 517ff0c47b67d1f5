// Part of the plain stand-in of the Android framework: Android.App.Application and the attributes that declare activities.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private static Application _current;

        public Application()
        {
        }

        /// <summary>
        /// Both arguments are ignored in this stub, whereas in Xamarin.Android this constructor
        /// wraps the handle of an existing Java object.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        // The running app's Application; a plain one when the device has not started an app.
        public static Context Context => _current ?? (_current = new Application());

        internal static Application Current
        {
            get => _current;
            set => _current = value;
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Icon { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }

        public string Icon { get; set; }

        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Name { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }
}

namespace Android.Content
{
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
