// Part of the plain stand-in of the Android framework: Android.Provider.MediaStore names (the device's camera answers the capture intent).
namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                    public const string DisplayName = "_display_name";
                }
            }
        }
    }
}
