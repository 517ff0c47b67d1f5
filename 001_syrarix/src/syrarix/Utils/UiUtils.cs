using Android.Content;
using Android.OS;

namespace SyraRix.Utils
{
    public class UiUtils
    {
        /**
         * Returns whether the device supports API-honeycomb
         */
        public static bool isHoneycomb()
        {
            return IsShinyAPISupported();
        }

        /**
         * Returns whether Api level is shiny or above
         */
        public static bool IsShinyAPISupported()
        {
            // Honeycomb is the first level above GingerbreadMr1, so this is true from API 11 on.
            return Build.VERSION.SdkInt > BuildVersionCodes.GingerbreadMr1; 
        }

        /**
         * Returns whether the device is a tablet
         * @param context
         */
        public static bool isTablet(Context context)
        {
            // Large and xlarge screens count as tablets, because the size bits compare as ordered
            // values.
            return (context.Resources.Configuration.ScreenLayout & global::Android.Content.Res.ScreenLayout.SizeMask) >= global::Android.Content.Res.ScreenLayout.SizeLarge;
        }

        /**
         * Returns whether the device is a tablet with minimum version Shiny, that is honeycomb and above
         * @param context
         */
        public static bool isHoneycombTablet(Context context)
        {
            return IsShinyAPISupported() && isTablet(context);         
        }
    }
}
