using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Mindscape.Raygun4Net;
using SyraRix.Utils;
using Android.Util;
namespace SyraRix
{
    /// <summary>
    /// This is the launcher screen. It is portrait only and handles rotation itself, so a rotation
    /// does not recreate the activity and restart the intro.
    /// </summary>
    [Activity(Label = "Collections", MainLauncher = true, Icon = "@drawable/ic_launcher", Theme = "@style/StartActivyStyle", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AppStartActivity : Activity, Animation.IAnimationListener
    {
        #region overridden methods
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Crash reporting is attached before the rest of start-up runs.
            RaygunClient.Attach("YOUR_RAYGUN_API_KEY");

            SetContentView(Resource.Layout.AppStartLogoView);


            TextView textView1 = FindViewById<TextView>(Resource.Id.logo1);
            TextView textView2 = FindViewById<TextView>(Resource.Id.logo2);
            TextView textView3 = FindViewById<TextView>(Resource.Id.logo3);
            var contentLayout = FindViewById<TextView>(Resource.Id.ticker);
            var companyLayout = FindViewById<TextView>(Resource.Id.logo_info);

            //Text Animation for letter.
            Animation letterAnimation1 = AnimationUtils.LoadAnimation(this, Resource.Animation.LetterAnimation);
            //Text Animation for contentLayout.
            Animation letterAnimation2 = AnimationUtils.LoadAnimation(this, Android.Resource.Animation.FadeIn);
            //TopBottom Animation for Sistering Text
            Animation companyLayoutAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.TopBottom);


            // Only the end of the company text animation moves on to the main screen, so its
            // length sets how long this screen stays.
            companyLayoutAnimation.SetAnimationListener(this);

            textView1.StartAnimation(letterAnimation1);
            // All three letters share one animation instance, so they animate in step.
            textView2.StartAnimation(letterAnimation1);
            textView3.StartAnimation(letterAnimation1);

            // The ticker fades in over 5000 ms.
            letterAnimation2.Duration = 5000;
            contentLayout.StartAnimation(letterAnimation2);
            companyLayout.StartAnimation(companyLayoutAnimation);

        }

        #endregion

        #region Animation Listener methods

        public void OnAnimationEnd(Animation animation)
        {
            Intent mainIntent = null;

            // Either branch opens MainActivity; only the log line differs.
            if(!UiUtils.IsShinyAPISupported())
            {
                Log.Info("shinyNewAPIsSupported", "no shiny api present");
                 mainIntent = new Intent(this, typeof(MainActivity));
            }
            else
            {
                Log.Info("shinyNewAPIsSupported", "shiny api present");
                mainIntent = new Intent(this, typeof(MainActivity));
            }

            

            StartActivity(mainIntent);
            // Finishing removes this screen from the back stack, so Back on the main screen does
            // not return here.
            Finish();
        }

        public void OnAnimationRepeat(Animation animation) { }

        public void OnAnimationStart(Animation animation) { }

        #endregion
    }
}
