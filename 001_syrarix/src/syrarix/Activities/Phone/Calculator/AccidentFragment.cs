using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SyraRix.Adapters;
using PelvoFen.Domain.Calculator;
using Android.Content;
using Android.Database;
using Android.Util;
using System.Json;
using PelvoFen;
using PelvoFen.Domain;

namespace SyraRix.Activities.Phone.Calculator
{
    /// <summary>
    /// Calculator screen for accident cover: lists premiums for four fixed coverage amounts for the
    /// chosen insured and opens a prefilled application for one of them.
    /// </summary>
    [Activity(Label = "My Activity")]
    public class AccidentFragment : BaseFragmentActivity
    {
        Spinner spInsuredType;

        ProgressDialog dialog;

        TextView txtFace5, txtFace10, txtFace15, txtFace20;

        Person selectedInsured;

        const string PRODUCT_DESC = "ACCIDENT";
        const string TAG = "ACCIDENT/";

        TextView txtCreateAppFace10, txtCreateAppFace5, txtCreateAppFace15, txtCreateAppFace20;

        /// <summary>
        /// Each coverage amount maps to one plan code. The click handlers and GetPolicyPlanCode
        /// look amounts up here, so a new amount needs an entry here too.
        /// </summary>
        List<FaceAmountPlanItem> listOfFAPI = new List<FaceAmountPlanItem>()
        {
            new FaceAmountPlanItem(){ FaceAmount = 5000M, PlanCode = "T4865" },
            new FaceAmountPlanItem(){ FaceAmount = 10000M, PlanCode = "T4866" },
            new FaceAmountPlanItem(){ FaceAmount = 15000M, PlanCode = "T4867" },
            new FaceAmountPlanItem(){ FaceAmount = 20000M, PlanCode = "T4868" }
        };

        #region [===[ Constructors ]===]

        public AccidentFragment() : base(Resource.Layout.CalculatorAccidentLayout) { }

        #endregion

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void CreateControlsReference()
        {
            // Insured Spinner
            spInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spCFacAccInsured); //spCFacAccInsured

            #region [---[ Rate TextViews ]---]
            // FaceAmount 1
            txtFace5 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace5); //txtCFacAFace5
            // FaceAmount 2
            txtFace10 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace10); //txtCFacAFace10
            // FaceAmount 3
            txtFace15 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace15); //txtCFacAFace15
            // FaceAmount 4
            txtFace20 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace20); //txtCFacAFace20

            // +++ Quotation Creates +++
            // Quotation Create 1
            txtCreateAppFace5 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace5cnt); //txtCFacAFace5cnt
            // Quotation Create 2
            txtCreateAppFace10 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace10cnt); //txtCFacAFace10cnt
            // Quotation Create 3
            txtCreateAppFace15 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace15cnt); //txtCFacAFace15cnt
            // Quotation Create 4
            txtCreateAppFace20 = mViewGroup.FindViewById<TextView>(Resource.Id.txtCFacAFace20cnt); //txtCFacAFace20cnt

            #endregion [---[ Rate TextViews ]---]
        }
        
        public override void BindSpinners()
        {
            // Children are left out of the spinner, so accident cover is quoted only for the
            // primary insured and spouse.
            var _spInsuredTypeAdapter = new CalculatorInsuredListAdapter(this.Activity, mInsuredList.Where(P => P.InsuredType != InsuredType.CHILDREN).ToList());
            _spInsuredTypeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spInsuredType.Adapter = _spInsuredTypeAdapter;
        }

        public override void SetHandles()
        {
            spInsuredType.ItemSelected += SpinnerItemSelected;
            txtCreateAppFace5.Click += (s, e) =>
            {
                CreateApplication(5000M);
            };
            txtCreateAppFace10.Click += (s, e) =>
            {
                CreateApplication(10000M);
            };
            txtCreateAppFace15.Click += (s, e) =>
            {
                CreateApplication(15000M);
            };
            txtCreateAppFace20.Click += (s, e) =>
            {
                CreateApplication(20000M);
            };
        }
        
        /// <summary>
        /// Create Application
        /// </summary>
        /// <param name="faceAmount"></param>
        private void CreateApplication(decimal faceAmount)
        {
            // Meta Info
            JsonArray metaInfo = selectedInsured.JsonMetaInfo();


            #region -- [ === Riders === ] --

            // The first row is the header and each following row is one rider. Here the basic plan
            // is the only row.
            JsonArray arrayRiders = new JsonArray(); //#RIDER 

            arrayRiders.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));

            // Unrounded here. Every output rounds it to 2 places on its own, so the rider row,
            // premium, premium to collect and endorsement all show the same value.
            decimal basicPlanPremium = selectedInsured.Premium(faceAmount);

            arrayRiders.Add(new JsonArray(new JsonValue[]{"Accident",
                                                selectedInsured.ToString(),
                                                faceAmount.ToString("c2"),
                                                Math.Round(basicPlanPremium,2).ToString("c2")}));

            #endregion -- [ === Riders === ] --




            JsonArray endorsements = EndorsementsJsonArray(faceAmount);

            var content = new JsonObject();

            FormDataBuilder builder = new FormDataBuilder(content);
            builder
                .addMetaInfo(metaInfo)
                .addRiders(arrayRiders) //#RIDER 
                .addEndorsements(endorsements)
                .primaryInsuredSex(selectedInsured.Gender == Person.Genders.MALE)
                .primaryInsuredDOB(selectedInsured.DateOfBirth)
                .primaryInsuredPolicyAge(selectedInsured.PolicyAge())
                .setPremium(Math.Round(basicPlanPremium,2))
                .setPremiumToCollect(Math.Round(basicPlanPremium, 2))
                .addPlan(GetPolicyPlanCode(faceAmount))
                .addPlanName("Accident"); 

            // The form name is looked up again on every tap, which means a content provider query
            // runs on the UI thread.
            FormCreationActivity.With(this.Activity)
                .WithData(content.ToString())
                .WithName(GetFormName(GetFormNumber()))
                .WithForms(GetApplicableForms())
                .ForClient(selectedInsured)
                .Show();
        }

        /// <summary>
        /// Builds a single basic-plan endorsement whose premium is rounded the same way as in
        /// CreateApplication.
        /// </summary>
        private JsonArray EndorsementsJsonArray(decimal faceAmount)
        {
            decimal basicPlanPremium = Math.Round(selectedInsured.Premium(faceAmount), 2);
            var endorsement = new Endorsement.Builder(EndorsementType.BasicPlan).WithFaceAmount(faceAmount).WithPremium(basicPlanPremium).Build();
            return new JsonArray()
            {
                endorsement.ToJson()
            };
        }
        
        private List<ApplicableForm> GetApplicableForms()
        {
            return new List<ApplicableForm>()
            {
                ApplicableForm.GetRequiredForm(EApplicationForm.FuneralAndAccident)
            };
        }

        public string GetFormNumber()
        {
            return EApplicationForm.FuneralAndAccident.Number;
        }

        private string GetFormName(string formNumber)
        {
            ContentProviderQueryDTO providerQueryDTO = new formbuilder.repositories.FormProvider.QueryBuilder().queryForFormName(formNumber);

            ICursor data = this.Activity.ContentResolver.Query(providerQueryDTO.ContentUri, providerQueryDTO.QueryParameters, providerQueryDTO.WhereClause, providerQueryDTO.WhereArgs, providerQueryDTO.OrderByClause);

            // An otherwise complicated way of checking if the result is 1 or more.
            string formName = "";
            // Only the first row is used. With no rows the form name stays empty and no error is
            // raised.
            if (data.MoveToNext())
            {
                formName = data.GetString(data.GetColumnIndex("name"));
            }
            data.Close();

            return formName;
        }

        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner _spinner = (Spinner)sender;
            // The insured is matched by display text, so two persons with the same ToString()
            // resolve to the first in mInsuredList.
            string _desc = _spinner.GetItemAtPosition(e.Position).ToString();

            switch (_spinner.Id)
            {
                case Resource.Id.spCFacAccInsured: // spCFacAccInsured
                    foreach (var _ins in mInsuredList)
                    {
                        if (_ins.ToString().Equals(_desc))
                        {
                            selectedInsured = _ins;
                            // These fields are set on the shared Person object itself, so every
                            // later Premium call sees this screen's menu, product and plan
                            // selection.
                            selectedInsured.InsuredsList = mInsuredList;
                            selectedInsured.MenuDescSelected = mMenuDescSelected;
                            selectedInsured.ProductDescSelected = PRODUCT_DESC;
                            selectedInsured.PlanControlDescSelected = PRODUCT_DESC;
                            (spInsuredType.Adapter as CalculatorInsuredListAdapter).NotifyDataSetChanged();
                            break;
                        }
                    }
                    // Measure Accident Premium
                    ComputeAccidentRate();
                    break;
            }
        }

        private void ComputeAccidentRate()
        {
            // One try covers all four rates. If one throws, the rows after it keep whatever text
            // they showed before.
            try
            {
                // Compute Accident Premium for FaceAmount 5000.00
                SetAccidentRate(txtFace5, Resource.Id.lblCFacAFace5fa);

                // Compute Accident Premium for FaceAmount 10000.00
                SetAccidentRate(txtFace10, Resource.Id.lblCFacAFace10fa);

                // Compute Accident Premium for FaceAmount 15000.00
                SetAccidentRate(txtFace15, Resource.Id.lblCFacAFace15fa);

                // Compute Accident Premium for FaceAmount 20000.00
                SetAccidentRate(txtFace20, Resource.Id.lblCFacAFace20fa);
            }
            catch (Exception ex)
            {
                Log.Verbose(TAG + @"computeAccidentRate - ", ex.ToString());
                Console.WriteLine(@"ACCIDENT/computeAccidentRate - {0}", ex.ToString());
            }
        }

        private void SetAccidentRate(TextView txt, int lblFace)
        {
            decimal premium;
            // The label is read from the layout on every call, so what the screen shows is what
            // gets priced.
            string label = LocalCommon.removeCurrencySymbols(mViewGroup.FindViewById<TextView>(lblFace).Text);
            
            // The coverage amount comes from the label text on screen, not from listOfFAPI. A
            // label that still holds anything after the currency symbols are removed makes
            // Decimal.Parse throw, and ComputeAccidentRate catches that.
            premium = selectedInsured.Premium(Decimal.Parse(label));

            txt.Text = Math.Round(premium, 2).ToString("c2");
        }

        private string GetPolicyPlanCode(decimal faceAmount)
        {
            // Exact decimal match. An amount not in listOfFAPI gives an empty plan code, not an
            // error.
            var planCode = listOfFAPI.Where(p => p.FaceAmount.Equals(faceAmount)).FirstOrDefault();
            if (planCode == null) { return string.Empty; }
            else { return planCode.PlanCode.Substring(planCode.PlanCode.Length - 3); }
        }
        
        private void showWaitDialog()
        {

        }

        private void dismissWaitDialog()
        {

        }


    }
}
