using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Util;
using SyraRix.Activities.Phone;
using IxbeRo.Sync;

namespace SyraRix
{
	[Activity(Label = "Settings", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/DefalutTheme")]
	public class SettingsActivity: BaseActivity<ViewModels.ISettingsViewModel>
	{
		SyncSettings _settings;
		EditText txtServiceIP;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView (Resource.Layout.activity_config);
			_settings = _viewModel.SyncSettings;

			txtServiceIP = FindViewById<EditText> (Resource.Id.config_txt_server_ip);
			txtServiceIP.Text = _settings.ServiceUriSmart;

			var btnSave = FindViewById<Button> (Resource.Id.config_save_btn);
			btnSave.Click += saveIP;
		}

		
		void saveIP (object sender, EventArgs e) 
		{
		    try
		    {
		        // The setter can throw UriFormatException. When it does, the activity stays open
		        // and shows a toast, and the later lines in the try block are skipped.
		        _settings.ServiceUriSmart = txtServiceIP.Text;
		        // ServiceUri is read inside the try block, so an exception here also skips
		        // SetResult and Finish.
		        Log.Info ("renrelio", "SettingsActivity {0}", _settings.ServiceUri.ToString ());
		        SetResult (Result.Ok);
		        Finish ();
		    }
		    catch (UriFormatException exception)
		    {
		        Log.Error("renrelio", "SettingsActivity msg = {0}, stacktrace = {1}", exception.Message, exception.StackTrace);
                Toast.MakeText(this, "Invalid Url Format", ToastLength.Short).Show();
		    }
		    
		}
	}
}
