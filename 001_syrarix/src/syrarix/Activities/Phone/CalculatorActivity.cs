using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database.Sqlite;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SyraRix.Activities.Phone.Calculator;
using SyraRix.Adapters;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Activities.Phone
{
	[Activity (Label = "GARVIRA Calculator", Icon = "@drawable/icon", Theme = "@style/DefalutTheme",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class CalculatorActivity : Activity
	{
		Person insured = new Person();
		Person spouse; Person child;

		const int DATE_DIALOG_ID = 0;
		const string FRAGMENT_TAG = "newFragment";
		Spinner spFGender, spSGender, spTGender;
		Spinner spFSmoker, spSSmoker, spTSmoker;
		Spinner spPlans;
		CheckBox chkSpouse,chkChild;
		Button btnFDOB,btnSDOB,btnTDOB;
		int btnSelected;

		TextView txtFAge,txtSAge,txtTAge;

		bool isXLarge;		


		/// <summary>
		/// Sets the database name and path in the shared statics before bindSpinners, which loads
		/// plan names through DBTransactions.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.Calculator);

			LocalCommon.DB_NAME = "calculator.db";
			LocalCommon.DB_PATH_AND_NAME = System.IO.Path.Combine (
				System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal),
				LocalCommon.DB_NAME);

			DisplayMetrics metrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(metrics);
			// Screens at least 1024 pixels tall show plans as fragments in DummyFragment; shorter
			// ones start a separate activity.
			isXLarge = (metrics.HeightPixels >= 1024);

			this.createControlsReference ();
			this.bindSpinners ();
			this.setHandles ();

			// Default birth dates are thirty years back for the insured and spouse and five years
			// back for the child; the spouse and child buttons do not update the age text yet,
			// because those people are still null.
			DateTime dt = DateTime.Today.AddYears (-30);
			updateDateDisplay (btnFDOB, dt);
			updateDateDisplay (btnSDOB, dt);
			updateDateDisplay (btnTDOB, DateTime.Today.AddYears (-5));
			this.enabledSpouseControls (false);
			this.enabledChildControls (false);

		}

		/// <summary>
		/// Resetting the plan spinner to position 0 lets the same plan be picked again after
		/// returning.
		/// </summary>
		protected override void OnResume ()
		{
			base.OnResume ();
			if (this.spPlans != null)
			{
				this.spPlans.SetSelection (0);
			}
		}

		/// <summary>
		/// Copies the bundled database asset into local storage by buffering it fully in memory
		/// first; any error is shown as a toast.
		/// </summary>
		private void CopyDataBase ()
		{
			String path = LocalCommon.DB_PATH + LocalCommon.DB_NAME;
			try
			{
				if (! System.IO.File.Exists (LocalCommon.DB_PATH))
				{
						System.IO.Directory.CreateDirectory (LocalCommon.DB_PATH);
				}

				if (!System.IO.File.Exists (LocalCommon.DB_NAME))
				{
					// Stream which will read from the file
					System.IO.Stream input = this.Assets.Open (LocalCommon.DB_NAME);
					byte[] buf = new byte[16 * 1024];
					using (var ms = new MemoryStream())
					{
						int len;
						while ( (len = input.Read(buf, 0, buf.Length)) > 0)
						{
							ms.Write(buf, 0, len);
						}

						System.IO.Stream output = System.IO.File.Open (path, FileMode.OpenOrCreate);

						ms.WriteTo (output);

						ms.Close ();
						output.Close ();
					}
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText (this,ex.Message.ToString () , ToastLength.Long).Show ();
				Console.WriteLine ("CopyDataBase/" + ex.ToString ());
			}

		}

		private void createControlsReference ()
		{
			spFGender = this.FindViewById<Spinner> (Resource.Id.spFGender );
			spSGender = this.FindViewById<Spinner> (Resource.Id.spSGender);
			spTGender = this.FindViewById<Spinner> (Resource.Id.spTGender);
			spFSmoker = this.FindViewById<Spinner> (Resource.Id.spFSmoker);
			spSSmoker = this.FindViewById<Spinner> (Resource.Id.spSSmoker);
			spTSmoker = this.FindViewById<Spinner> (Resource.Id.spTSmoker);
			spPlans = this.FindViewById<Spinner> (Resource.Id.spPlans);
			chkSpouse = this.FindViewById<CheckBox> (Resource.Id.chkSpouse);
			chkChild = this.FindViewById<CheckBox> (Resource.Id.chkChild);
			btnFDOB = this.FindViewById<Button> (Resource.Id.btnFDOB);
			btnSDOB = this.FindViewById<Button> (Resource.Id.btnSDOB);
			btnTDOB = this.FindViewById<Button> (Resource.Id.btnTDOB);
			txtFAge = this.FindViewById<TextView> (Resource.Id.txtFAge);
			txtSAge = this.FindViewById<TextView> (Resource.Id.txtSAge);
			txtTAge = this.FindViewById<TextView> (Resource.Id.txtTAge);
		}

		private void bindSpinners()
		{
			var adapterGender = new CalculatorStringListAdapter (this, LocalCommon.GenderItems ());
			adapterGender.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
			this.spFGender.Adapter = adapterGender;
			this.spSGender.Adapter = adapterGender;
			this.spTGender.Adapter = adapterGender;

			var adapterSmoker = new CalculatorStringListAdapter (this, LocalCommon.SmokerItems(true));
			adapterSmoker.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
			this.spFSmoker.Adapter = adapterSmoker;
			this.spSSmoker.Adapter = adapterSmoker;

			// The child smoker spinner gets its own adapter instance, separate from the one shared
			// by the insured and spouse spinners.
			adapterSmoker = new CalculatorStringListAdapter(this, LocalCommon.SmokerItems(true));
			adapterSmoker.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			this.spTSmoker.Adapter = adapterSmoker;

			var adapterPlans = new CalculatorStringListAdapter (this, DBTransactions.getAllMenuDesc ());
			adapterPlans.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
			this.spPlans.Adapter = adapterPlans;

		}

		private void setHandles()
		{
			this.spFGender.ItemSelected += Spinner_ItemSelected;
			this.spSGender.ItemSelected += Spinner_ItemSelected;
			this.spTGender.ItemSelected += Spinner_ItemSelected;
			this.spFSmoker.ItemSelected += Spinner_ItemSelected;
			this.spSSmoker.ItemSelected += Spinner_ItemSelected;
			this.spTSmoker.ItemSelected += Spinner_ItemSelected;
			this.spPlans.ItemSelected += Spinner_ItemSelected;

			this.chkSpouse.Click += clickListener;
			this.chkChild.Click += clickListener;
			this.btnFDOB.Click += clickListener;
			this.btnSDOB.Click += clickListener;
			this.btnTDOB.Click += clickListener;
		}

		/// <summary>
		/// Each change removes the displayed plan fragment, so a stale premium is never shown for
		/// edited inputs. Spouse and child edits are ignored while those people are null.
		/// </summary>
		void Spinner_ItemSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			Spinner spinner = (Spinner)sender;
			var selected = spinner.GetItemAtPosition (e.Position).ToString ();

			switch (spinner.Id)
			{
			case Resource.Id.spFGender:
				insured.Gender = ((Person.Genders)Enum.Parse (typeof (Person.Genders), selected));
				ClearFragment ();
				break;
			case Resource.Id.spSGender:
				if (spouse != null) {
					spouse.Gender = ((Person.Genders)Enum.Parse (typeof (Person.Genders), selected));
					ClearFragment ();
				}
				break;
			case Resource.Id.spTGender:
				if (child != null) {
					child.Gender = ((Person.Genders)Enum.Parse (typeof (Person.Genders), selected));
					ClearFragment ();
				}
				break;
			case Resource.Id.spFSmoker:
				// Smoker status is true only for the exact text "Yes".
				insured.Smoker = ((selected.Equals("Yes")) ? true : false);
				ClearFragment ();
				break;
			case Resource.Id.spSSmoker:
				if (spouse != null) {
					spouse.Smoker = ((selected.Equals("Yes")) ? true : false);
					ClearFragment ();
				}
				break;
			case Resource.Id.spTSmoker:
				if (child != null) { 
					child.Smoker = ((selected.Equals("Yes")) ? true : false);
					ClearFragment ();
				}
				break;
			case Resource.Id.spPlans:
				this.managePlan (selected);
				ScrollView svIRPForm = (ScrollView)FindViewById (Resource.Id.svIRPForm);
				// Scrolls to the bottom so the plan area comes into view.
				svIRPForm.ScrollTo (0, svIRPForm.Bottom);
				break;
			}
		}		

		/// <summary>
		/// Applies only on large screens, and only when the fragment container is visible.
		/// </summary>
		private void ClearFragment()
		{
			if (isXLarge) {
				View fragmentContainer = FindViewById (Resource.Id.DummyFragment);

				if (fragmentContainer != null && fragmentContainer.Visibility == ViewStates.Visible) {

					var f = FragmentManager.FindFragmentByTag (FRAGMENT_TAG);
					if (f != null) {
						var t = FragmentManager.BeginTransaction ();
						t.Remove (f);
						t.Commit ();
					}
				}
			}
		}

		/// <summary>
		/// Spouse and child may be null here and are still serialized into the bundle. Plan names
		/// are compared in upper case; any name that matches nothing opens nothing.
		/// </summary>
		private void managePlan (string selectedItem)
		{
			List<Person> pList = new List<Person> ();
			var b = new Bundle ();
			Intent nextLayout = null;
			Fragment newFragment = null;

			pList.Add (insured);
			pList.Add (spouse);
			pList.Add (child);

			b.PutString ("Insured", LocalCommon.Serialize<Person> (insured));
			b.PutString ("Spouse", LocalCommon.Serialize<Person> (spouse));
			b.PutString ("Child", LocalCommon.Serialize<Person> (child));

			if (selectedItem.ToUpper ().Equals ("IRP")) {
				b.PutString ("MenuDescSelected", "IRP");
				if (isXLarge) {
					newFragment = new IRPFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.IRPActivity));
				}
			}
			if (selectedItem.ToUpper ().Equals ("ACCIDENT")) {
				b.PutString ("MenuDescSelected", "ACCIDENT");
				if (isXLarge) {
					newFragment = new AccidentFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.AccidentActivity));
				}
			}
			if (selectedItem.ToUpper().Equals("HOME SERVICE"))
			{
				b.PutString ("MenuDescSelected", "HOME SERVICE");
				if (isXLarge) {
					newFragment = new HomeServiceFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.HomeServiceActivity));
				}
			}
			if (selectedItem.ToUpper().Equals("CANCER"))
			{
				b.PutString ("MenuDescSelected", "CANCER");
				if (isXLarge) {
					newFragment = new CancerFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.CancerActivity));
				}
			}

			if (selectedItem.ToUpper().Equals("1ST DIAG. CANCER"))
			{
				b.PutString ("MenuDescSelected", "1ST DIAG. CANCER");
				if (isXLarge) {
					newFragment = new CancerFirstDiagFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.CancerFirstDiagActivity));
				}
			}

			if (selectedItem.ToUpper().Equals("HEART CARE"))
			{
				b.PutString ("MenuDescSelected", "HEART CARE");
				if (isXLarge) {
					newFragment = new HeartCareFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.HeartCareActivity));
				}
			}

			if (selectedItem.ToUpper().Equals("RADIOTHERAPY"))
			{
				b.PutString ("MenuDescSelected", "RADIOTHERAPY");
				if (isXLarge) {
					newFragment = new RadiotherapyFragment ();
				} else {
					nextLayout = new Intent (this, typeof(SyraRix.Activities.Phone.RadiotherapyActivity));
				}
			}



			if (nextLayout != null) {
				nextLayout.PutExtras (b);
				this.StartActivity (nextLayout);
			}

			if (newFragment != null) {
				newFragment.Arguments = b;
				var transaction = FragmentManager.BeginTransaction ();
				transaction.Replace (Resource.Id.DummyFragment, newFragment, FRAGMENT_TAG);
				transaction.SetCustomAnimations (Android.Resource.Animator.FadeIn, Android.Resource.Animator.FadeOut);
				transaction.Commit ();
				// Runs the transaction right away, then resets the spinner so picking the same
				// plan again still fires a selection.
				FragmentManager.ExecutePendingTransactions ();

				this.spPlans.SetSelection (0);
			}
		}

		void clickListener(object sender, System.EventArgs e)
		{
			var b = (View)sender;
			// Cleared first, so clicks without a date dialog leave no stale target.
			btnSelected = 0;
			switch (b.Id)
			{
				case Resource.Id.btnFDOB:
					btnSelected = Resource.Id.btnFDOB;
					ShowDialog(DATE_DIALOG_ID);
					break;
				case Resource.Id.btnSDOB:
					if(spouse != null) {
						btnSelected = Resource.Id.btnSDOB;
						ShowDialog(DATE_DIALOG_ID);
					}

					break;
				case Resource.Id.btnTDOB:
					if(child != null) {
						btnSelected = Resource.Id.btnTDOB;
						ShowDialog (DATE_DIALOG_ID);
					}
					break;
				case Resource.Id.chkSpouse:
					if(chkSpouse.Checked)
					{
						enabledSpouseControls(true);
					}
					else
					{
						enabledSpouseControls(false);
					}
					break;
				case Resource.Id.chkChild:
					if(chkChild.Checked)
					{
						enabledChildControls(true);
					}
					else
					{
						enabledChildControls(false);
					}
					break;

			}
		}

		private void enabledSpouseControls(bool value)
		{
			this.spSGender.Enabled = value;
			this.spSSmoker.Enabled = value;
			this.btnSDOB.Enabled = value;

			if (value)
			{
				// The spouse defaults to the gender that is not the insured's, picked by comparing
				// against the displayed text.
				var gender = LocalCommon.GenderItems ().Find (delegate(String s) { return !s.Equals (((TextView)spFGender.SelectedView).Text); });
				this.SetSpouseGender (gender);
				bool smoker = ((((TextView)this.spSSmoker.SelectedView).Text.Equals("Yes")) ? true : false);
				// Parses the date text in the current culture, the same culture used by
				// updateDateDisplay's "d" format.
				var dob = Convert.ToDateTime (btnSDOB.Text);
				spouse = new Person (gender, smoker, dob, InsuredType.Spouse);
				this.txtSAge.Text = Convert.ToString (spouse.Age);
			}
			else
			{
				this.spouse = null;
			}
				ClearFragment ();
		}

		private void enabledChildControls(bool value)
		{
			this.spTGender.Enabled = value;
			this.spTSmoker.Enabled = value;
			this.btnTDOB.Enabled = value;

			if (value)
			{
				var gender = ((TextView)this.spTGender.SelectedView).Text;
				bool smoker = ((((TextView)this.spTSmoker.SelectedView).Text.Equals ("Yes")) ? true : false);
				var dob = Convert.ToDateTime (btnTDOB.Text);
				child = new Person (gender, smoker, dob, InsuredType.Child);
				this.txtTAge.Text = Convert.ToString(child.Age);
			}
			else
			{
				child = null;
			}
				ClearFragment ();
		}

		private void updateDateDisplay(Button btn, DateTime date)
		{    
			// Age text and the person's birth date change only for people that exist; for a null
			// spouse or child, only the button text changes.
			btn.Text = date.ToString ("d");
			int age;
			switch (btn.Id)
			{
				case Resource.Id.btnFDOB:
					age = LocalCommon.ComputeAge (date);
					txtFAge.Text = age.ToString ();
					insured.DateOfBirth = date;
					ClearFragment ();
					break;
				case Resource.Id.btnSDOB:
					if (spouse != null) {
						age = LocalCommon.ComputeAge (date);
						txtSAge.Text = age.ToString ();
						spouse.DateOfBirth = date;
						ClearFragment ();
					}
					break;
				case Resource.Id.btnTDOB:
					if (child != null) {
						age = LocalCommon.ComputeAge (date);
						txtTAge.Text = age.ToString ();
						child.DateOfBirth = date;
						ClearFragment ();
					}
					break;
			}
		}


		void onDateSet (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			updateDateDisplay((Button)FindViewById(btnSelected), e.Date);
		}

		protected override Dialog OnCreateDialog(int id)
		{
			if (id == DATE_DIALOG_ID)
			{
				DateTime date;

				try	{ date = DateTime.Parse(((Button)FindViewById(btnSelected)).Text);
				} catch { 
					// Fallback date is thirty years and one month before today.
					date = DateTime.Today.AddYears (-30).AddMonths (-1);
				}

				// DatePickerDialog expects a zero-based month, so date.Month here is one month
				// ahead; OnPrepareDialog subtracts one before the dialog is shown.
				return new DatePickerDialog(this,onDateSet,date.Year,date.Month,date.Day);
			}
			return null;
		}

		protected override void OnPrepareDialog(int id, Dialog dialog)
		{
			base.OnPrepareDialog(id, dialog);
			if (id == DATE_DIALOG_ID)
			{
				DateTime date;

				try	{ date = DateTime.Parse(((Button)FindViewById(btnSelected)).Text);
				} catch { 
					date = DateTime.Today.AddYears (-30).AddMonths (-1);
				}

				((DatePickerDialog)dialog).UpdateDate(date.Year,date.Month - 1,date.Day);
			}
		}

		/// <summary>
		/// Selects the spouse gender spinner by the position of the gender text in its adapter.
		/// </summary>
		private void SetSpouseGender(string gender)
		{
			var smokerAdapter = (ArrayAdapter)this.spSGender.Adapter;
			this.spSGender.SetSelection (smokerAdapter.GetPosition (gender));
		}
	}
}
