using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace SyraRix.Activities.Phone
{
	[Activity (Label = "My Activity", Theme = "@style/DefalutTheme", 
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize, 
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class CalcSplash : Activity, Animation.IAnimationListener
	{
		/// <summary>
		/// The three left texts slide in with the same animation object, so they run together.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.Main);

			TextView txt1 = FindViewById<TextView> (Resource.Id.txtl1);
			TextView txt2 = FindViewById<TextView> (Resource.Id.txtl2);
			TextView txt3 = FindViewById<TextView> (Resource.Id.txtl3);

			TextView txt4 = FindViewById<TextView> (Resource.Id.txtr1);
			TextView txt5 = FindViewById<TextView> (Resource.Id.txtr2);

			var fadeInLeft = AnimationUtils.LoadAnimation (this, Resource.Anim.fade_in_left);
			var fadeIn = AnimationUtils.LoadAnimation (this, Android.Resource.Animation.FadeIn);
			// Stretches the stock fade-in to seven seconds for the fourth text only.
			fadeIn.Duration = 7000;

			var go = AnimationUtils.LoadAnimation (this, Resource.Anim.fade_in);
			// Only the last text's animation reports to this listener, and all three callbacks are
			// empty, so its end triggers nothing.
			go.SetAnimationListener (this);
				
			txt1.StartAnimation (fadeInLeft);
			txt2.StartAnimation (fadeInLeft);
			txt3.StartAnimation (fadeInLeft);

			txt4.StartAnimation (fadeIn);
			txt5.StartAnimation (go);
		}


		public void OnAnimationEnd (Animation animation)
		{
		}

		public void OnAnimationRepeat (Animation animation)
		{
		}

		public void OnAnimationStart(Animation animation)
		{
		}
	}
}
