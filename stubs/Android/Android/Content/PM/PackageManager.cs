// Part of the plain stand-in of the Android framework: Android.Content.PM, answered from the app's manifest.
using System;
using System.Xml.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public int VersionCode;
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, int flags);

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    internal sealed class DevicePackageManager : PackageManager
    {
        public static readonly DevicePackageManager Instance = new DevicePackageManager();

        public override PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Flags are ignored and only the app's own package is known, unlike Android, which
            // answers for every installed package.
            if (packageName != Android.App.Device.PackageName)
                throw new NameNotFoundException(packageName);
            var manifest = Android.App.Device.Manifest?.Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            int.TryParse((string)manifest?.Attribute(android + "versionCode"), out var versionCode);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string)manifest?.Attribute(android + "versionName"),
                VersionCode = versionCode
            };
        }
    }
}
