using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using SyraRix.Adapters;
using PelvoFen;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Activities.Phone.Calculator
{
	[Activity(Label="IRP",
			  Theme="@style/DefalutTheme",
			  ConfigurationChanges=ConfigChanges.Orientation|ConfigChanges.KeyboardHidden,
			  ScreenOrientation=ScreenOrientation.Portrait
	)]
	public class IRPFragment : BaseFragmentActivity
	{
		bool bEnterEvent;
		const string PRODUCT_DESC = "IRP";
		const string TAG = "IRP/";
		Spinner spInsuredType;
		RadioGroup radioGroup1;
		RadioGroup radioGroup2;
		RadioButton opt25;
		RadioButton opt40;
		RadioButton opt50;
		RadioButton opt80;
		RadioButton opt100;
		TextView txtCompPrem;
		ProgressDialog dialog;
		Person mSelectedInsured;
		TextView txtCreateIRPApp;
		/// <summary>
		/// Each face amount on screen maps to one plan code; GetPolicyPlanCode looks these up by
		/// exact decimal value.
		/// </summary>
		List<FaceAmountPlanItem> listOfFAPI = new List<FaceAmountPlanItem>() 
		{
			new FaceAmountPlanItem { FaceAmount = 25, PlanCode = "N1753" },
			new FaceAmountPlanItem { FaceAmount = 40, PlanCode = "N1852" },
			new FaceAmountPlanItem { FaceAmount = 50, PlanCode = "N1853" },
			new FaceAmountPlanItem { FaceAmount = 80, PlanCode = "N1854" },
			new FaceAmountPlanItem { FaceAmount = 100, PlanCode = "N1855" },
		};
			
		public IRPFragment()
			: base(Resource.Layout.IRP_Layout)
		{}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// Reads up to three serialized persons in a fixed order, insured, spouse and then child,
		/// and skips any that fail to deserialize, so the list may be shorter or empty.
		/// </summary>
		List<Person>  getInsureds(Bundle bundle)
		{
			List<Person> persons = new List<Person>();
			var person = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Insured"));
			if(person != null)
				persons.Add(person);
			person = null;
			person = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Spouse"));
			if(person != null)
				persons.Add(person);
			person = null;
			person = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Child"));
			if(person != null)
				persons.Add(person);
			person = null;
			return persons;
		}
		
		public override void CreateControlsReference()
		{
			spInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spInsuredType);
			opt25 = mViewGroup.FindViewById<RadioButton>(Resource.Id.opt25);
			opt40 = mViewGroup.FindViewById<RadioButton>(Resource.Id.opt40);
			opt50 = mViewGroup.FindViewById<RadioButton>(Resource.Id.opt50);
			opt80 = mViewGroup.FindViewById<RadioButton>(Resource.Id.opt80);
			opt100 = mViewGroup.FindViewById<RadioButton>(Resource.Id.opt100);
			radioGroup1 = mViewGroup.FindViewById<RadioGroup>(Resource.Id.radioGroup1);
			radioGroup2 = mViewGroup.FindViewById<RadioGroup>(Resource.Id.radioGroup2);
			txtCompPrem = mViewGroup.FindViewById<TextView>(Resource.Id.txtComPprem);
			txtCreateIRPApp = mViewGroup.FindViewById<TextView>(Resource.Id.txtCreateIRPApp);
		}

		void CreateForm()
		{
			FormCreationActivity.With(Activity)
				.WithData(GetCalculatorFormInput())
				.WithForms(GetApplicableForms())
				.WithName(PRODUCT_DESC)
				.ForClient(mSelectedInsured)
				.Show();
		}

		private List<ApplicableForm> GetApplicableForms()
		{
			return new List<ApplicableForm> {
				ApplicableForm.GetRequiredForm(EApplicationForm.Form39)
			};
		}

		/// <summary>
		/// Builds the form data as a JSON string: a rider table with the default header row plus
		/// one row for this plan, the basic plan endorsement, the primary insured's sex, birth date
		/// and policy age, the premium rounded to two places, and the plan code.
		/// </summary>
		private string GetCalculatorFormInput()
		{
			var metaInfo = mSelectedInsured.JsonMetaInfo();
			var ridersArray = new JsonArray();

			ridersArray.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));

			decimal premium = 0;
			// The face amount is read from the checked button's text, so the button labels must
			// parse as decimals once currency symbols are removed and must match the FaceAmount
			// values in listOfFAPI.
			var faceAmount = LocalCommon.removeCurrencySymbols(""+ GetCheckedRadioButton().Text);

			premium = mSelectedInsured.Premium(Decimal.Parse(faceAmount));

			ridersArray.Add(new JsonArray(
				PRODUCT_DESC, 
				""+ mSelectedInsured, 
				faceAmount, 
				Math.Round(premium, 2).ToString("c2") 
			));

			var endorsement = EndorsementsJsonArray();
			var formJsonObject = new JsonObject();

			new FormDataBuilder(formJsonObject)
				.addMetaInfo(metaInfo)
				.addRiders(ridersArray)
				.addEndorsements(endorsement)
				.primaryInsuredSex(mSelectedInsured.Gender == Person.Genders.Male)
				.primaryInsuredDOB(mSelectedInsured.DateOfBirth)
				.primaryInsuredPolicyAge(mSelectedInsured.PolicyAge())
				.setPremium(Math.Round(premium, 2))
				.setPremiumToCollect(Math.Round(premium, 2))
				.addPlan(GetPolicyPlanCode(Decimal.Parse(faceAmount)))
				.addPlanName( PRODUCT_DESC );

			return formJsonObject.ToString();
		}

		public string GetFormNumber()
		{
			return EApplicationForm.Form39.Number;
		}

		/// <summary>
		/// Recomputes the face amount and premium separately from GetCalculatorFormInput; both read
		/// the same checked button, so they agree as long as the selection does not change in
		/// between.
		/// </summary>
		private JsonArray EndorsementsJsonArray()
		{
			var faceAmount = Decimal.Parse(LocalCommon.removeCurrencySymbols(""+ GetCheckedRadioButton().Text));
			var endorsement = new Endorsement.Builder(EndorsementType.BasicPlan)
				.WithFaceAmount(faceAmount)
				.WithPremium(mSelectedInsured.Premium(faceAmount))
				.Build();

			var jsonArray = new JsonArray();
			jsonArray.Add(endorsement.ToJson());

			return jsonArray;
		}

		public override void BindSpinners()
		{
			try
			{
				var adap = new CalculatorInsuredListAdapter(Activity, mInsuredList.ToList());
				adap.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
				spInsuredType.Adapter = adap;
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}

		public override void SetHandles()
		{
			opt25.CheckedChange += CheckChanged;
			opt40.CheckedChange += CheckChanged;
			opt50.CheckedChange += CheckChanged;
			opt80.CheckedChange += CheckChanged;
			opt100.CheckedChange += CheckChanged;
			radioGroup1.CheckedChange += CheckedChanged;
			radioGroup2.CheckedChange += CheckedChanged;
			spInsuredType.ItemSelected += SpinnerItemSelected;

			txtCreateIRPApp.Click += delegate {
				CreateForm();
			};
		}

		/// <summary>
		/// Finds the selected insured by comparing display strings, so two insureds with the same
		/// ToString text resolve to the first in mInsuredList.
		/// </summary>
		void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var mSpinner = (Spinner)sender;
			string spinnerItemDesc = mSpinner.GetItemAtPosition(e.Position).ToString();
			int mSpinnerID = mSpinner.Id;
			if(mSpinnerID == Resource.Id.spInsuredType){
				foreach(var insured in mInsuredList)
				{
					if(insured.ToString().Equals(spinnerItemDesc))
					{
						mSelectedInsured = insured;
						mSelectedInsured.InsuredsList = mInsuredList;
						mSelectedInsured.MenuDescSelected = mMenuDescSelected;
						mSelectedInsured.ProductDescSelected = PRODUCT_DESC;
						mSelectedInsured.PlanControlDescSelected = PRODUCT_DESC;

						((CalculatorInsuredListAdapter)spInsuredType.Adapter).NotifyDataSetChanged();
						// Refreshes the premium for the newly selected insured using the current
						// face amount.
						CalcFace(GetCheckedRadioButton());
						break;
					}
				}
			}
		}

		private void CheckChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			RadioButton radioButton = (RadioButton)sender;
			if(e.IsChecked)
				CalcFace(radioButton);
		}

		/// <summary>
		/// Requires an insured to be selected, since the premium comes from mSelectedInsured; the
		/// face amount is read from the button text after stripping currency symbols.
		/// </summary>
		private void CalcFace(RadioButton radioButton)
		{
			decimal premium = 0;
			var faceAmount = LocalCommon.removeCurrencySymbols(""+ radioButton.Text);
			// Clearing first leaves the field empty rather than showing the previous premium if
			// parsing or the premium call throws.
			txtCompPrem.Text = string.Empty;
			premium = mSelectedInsured.Premium(Decimal.Parse(faceAmount));
			txtCompPrem.Text = Math.Round(premium, 2).ToString("c2");
		}

		/// <summary>
		/// The five options are split across two radio groups, so checking one in a group must
		/// clear the other group by hand; the flag stops the ClearCheck this causes from
		/// re-entering the handler and clearing the group just chosen.
		/// </summary>
		private void CheckedChanged(object sender, EventArgs e)
		{
			if(!bEnterEvent)
			{
				bEnterEvent = true;
				var radioGroup = (RadioGroup)sender;
				switch (radioGroup.Id) {
				case Resource.Id.radioGroup1:
					radioGroup2.ClearCheck();
					break;
				case Resource.Id.radioGroup2:
					radioGroup1.ClearCheck();
					break;
				}
				bEnterEvent = false;
			}
		}

		private void showWaitDialog()
		{}

		private void dismissWaitDialog()
		{}

		/// <summary>
		/// Never returns null: with nothing checked it checks the 25 option as a side effect, which
		/// raises CheckChange and recomputes the premium.
		/// </summary>
		private RadioButton GetCheckedRadioButton()
		{
			if(opt25.Checked)
				return opt25;
			else if(opt40.Checked)
				return opt40;
			else if(opt50.Checked)
				return opt50;
			else if(opt80.Checked)
				return opt80;
			else if(opt100.Checked)
				return opt100;
			else{
				opt25.Checked = true;
				return opt25;
			}
		}

		private string GetPolicyPlanCode(decimal faceAmount)
		{
			// A face amount with no matching entry yields an empty plan code; a match yields only
			// the last three characters, so "N1853" for 50 becomes "853".
			var mFAPI = listOfFAPI.Where(p => p.FaceAmount.Equals(faceAmount)).FirstOrDefault();
			if (mFAPI == null)
				return string.Empty;
			else
				return mFAPI.PlanCode.Substring(mFAPI.PlanCode.Length - 3);
		}
	}
}
