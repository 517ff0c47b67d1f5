// Part of the plain stand-in of the Android framework: Android.OS build info, storage and the UI thread handler.
using System;
using System.IO;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        GingerbreadMr1 = 10,
        Honeycomb = 11,
        IceCreamSandwich = 14,
        JellyBean = 16,
        Kitkat = 19,
        Lollipop = 21
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Kitkat;
        }
    }

    public sealed class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";

        public static string DirectoryPictures => "Pictures";

        public static string DirectoryDocuments => "Documents";

        // External storage is the sdcard folder in the device's data folder; its public folders exist.
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(Android.App.Device.DataFolder, "sdcard"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(ExternalStorageDirectory.Path, type ?? "");
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    // Posts work to the device's single UI thread.
    public class Handler : Java.Lang.Object
    {
        public virtual bool Post(Action action)
        {
            Android.App.Device.Post(action);
            return true;
        }

        public virtual bool PostDelayed(Action action, long delayMillis)
        {
            Android.App.Device.PostDelayed(action, delayMillis);
            return true;
        }
    }
}
