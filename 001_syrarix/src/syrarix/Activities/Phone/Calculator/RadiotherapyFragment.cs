using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Database;
using Android.Util;
using PelvoFen.Domain.Calculator;
using IxbeRo.Domain;
using PelvoFen;
using static formbuilder.repositories.FormProvider;
using SyraRix.Adapters;
using System.Json;


namespace SyraRix.Activities.Phone.Calculator
{
    [Activity(Label = "My Activity")]
    public class RadiotherapyFragment : BaseFragmentActivity
    {
        /// <summary>
        /// Set once the product type spinner gets its adapter, so later insured selections never
        /// rebuild that list.
        /// </summary>
        private bool TypesLoaded = false;
        private const string TAG = "Radiotherapy/";
        private Person selectedInsured = null;

        private Spinner spRadiotherapyInsuredType;
        private Spinner spRadiotherapyProdType;
        private Spinner spRadiotherapyFaceVal;
        private TextView txtPremium;
        private TextView txtShowDetail;
        private TextView txtCreateCancerApp;

        /// <summary>
        /// Lowest face value for each plan type, keyed by display name.
        /// </summary>
        private static readonly Dictionary<string, int> ProductTypeToMinFaceValue =
            new Dictionary<string, int>
                {
                    {"Individual", 12500},
                    {"Single Parent", 11000},
                    {"Couple", 8500},
                    {"Family", 7500},
                };

        /// <summary>
        /// Keys are upper case; every lookup upper-cases the plan type first, and a plan type
        /// missing from this map throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, EApplicationForm> PlanTypeToEApplicationForm = new Dictionary<string, EApplicationForm>()
            {
                { "INDIVIDUAL", EApplicationForm.RadiotherapyInd  },
                { "COUPLE", EApplicationForm.RadiotherapyCouple },
                { "FAMILY", EApplicationForm.RadiotherapyFamily },
                { "SINGLE PARENT", EApplicationForm.RadiotherapySP },
            };

        public RadiotherapyFragment() : base(Resource.Layout.activity_cs_calculator_radiotherapy_fragment) { }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
        public override void CreateControlsReference()
        {
            txtPremium = mViewGroup.FindViewById<TextView>(Resource.Id.txtPremiumR);
            txtShowDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtShowDetail);
            txtCreateCancerApp = mViewGroup.FindViewById<TextView>(Resource.Id.txtCreateRadioTherapyAppVal);
            spRadiotherapyInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spRadiotherapyInsuredType);
            spRadiotherapyProdType = mViewGroup.FindViewById<Spinner>(Resource.Id.spRadiotherapyProdType);
            spRadiotherapyFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spRadiotherapyFaceVal);
        }

        public override void BindSpinners()
        {
            try
            {
                var lstInsured = from i in mInsuredList select i;
                var spIAdapter = new CalculatorInsuredListAdapter(Activity, lstInsured.ToList());
                spIAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spRadiotherapyInsuredType.Adapter = spIAdapter;
                // The face value list starts with the Individual rider's values until a product
                // type is picked.
                spRadiotherapyFaceVal.Adapter = CreateFaceValAdapter("RadioInd");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private ArrayAdapter<string> CreateFaceValAdapter(string rider)
        {
            var faceValues = DBTransactions.getFaceValues(rider);
            var adapter =
                new CalculatorStringListAdapter(Activity, faceValues);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        public override void SetHandles()
        {
            spRadiotherapyInsuredType.ItemSelected += SpinnerItemSelected;
            spRadiotherapyProdType.ItemSelected += SpinnerItemSelected;
            spRadiotherapyFaceVal.ItemSelected += SpinnerItemSelected;
            txtShowDetail.Click += ClickListener;
            txtCreateCancerApp.Click += (sender, e) => { CreateApplication(); };
        }

        /// <summary>
        /// Shared handler for all three spinners; every selection ends by repricing through
        /// manageRider.
        /// </summary>
        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            var selectedItemValue = spinner.GetItemAtPosition(e.Position).ToString();
            var id = spinner.Id;
            switch (id)
            {
                case Resource.Id.spRadiotherapyInsuredType:
                    // Insureds are matched by their display text, so two insureds with the same
                    // text resolve to the first one.
                    foreach (Person prsn in mInsuredList)
                    {
                        if (prsn.ToString().Equals(selectedItemValue))
                        {
                            selectedInsured = prsn;
                            selectedInsured.InsuredsList = this.mInsuredList;
                            selectedInsured.MenuDescSelected = this.mMenuDescSelected;
                            if (spRadiotherapyProdType.SelectedItem != null)
                            {
                                selectedInsured.CancerPlanType = spRadiotherapyProdType.SelectedItem.ToString();
                                selectedInsured.ProductDescSelected = spRadiotherapyProdType.SelectedItem.ToString();
                            }
                            break;
                        }
                    }
                    // The product list is built from whichever insured was selected first;
                    // choosing another insured later never reloads it.
                    if (!TypesLoaded)
                    {
                        var prodAdapter = new CalculatorStringListAdapter(Activity, DBTransactions.getAllProductsDesc(selectedInsured));
                        prodAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        spRadiotherapyProdType.Adapter = prodAdapter;
                        TypesLoaded = true;
                    }
                    break;

                case Resource.Id.spRadiotherapyProdType:
                    if (selectedInsured != null)
                    {
                        // Couple, Family and Single Parent plans are priced on the primary
                        // insured, so the insured spinner is locked and moved to the primary.
                        if (string.Equals(selectedItemValue, "COUPLE", StringComparison.OrdinalIgnoreCase) || string.Equals(selectedItemValue, "FAMILY", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(selectedItemValue, "SINGLE PARENT", StringComparison.OrdinalIgnoreCase))
                        {
                            spRadiotherapyInsuredType.Enabled = false;

                            if (selectedInsured.ToString() != GetPrimaryInsured().ToString())
                            {
                                SetInsuredToPrimary();
                            }
                        }
                        else
                        {
                            spRadiotherapyInsuredType.Enabled = true;
                        }

                        selectedInsured.CancerPlanType = selectedItemValue;
                        selectedInsured.ProductDescSelected = selectedItemValue;

                        ((CalculatorInsuredListAdapter)spRadiotherapyInsuredType.Adapter).NotifyDataSetChanged();
                        // A plan type outside these four leaves the rider empty, and the face
                        // value list is loaded for an empty rider name.
                        string rider = string.Empty;
                        switch (selectedItemValue.ToUpper())
                        {
                            case "INDIVIDUAL":
                                rider = "RadioInd";
                                break;
                            case "COUPLE":
                                rider = "RadioCoup";
                                break;
                            case "SINGLE PARENT":
                                rider = "RadioSp";
                                break;
                            case "FAMILY":
                                rider = "RadioFam";
                                break;
                        }
                        spRadiotherapyFaceVal.Adapter = CreateFaceValAdapter(rider);

                    }

                    break;
            }
            manageRider();
        }

        private void ClickListener(object sender, EventArgs e)
        {
            var id = ((View)sender).Id;

            if (id == Resource.Id.txtShowDetail)
            {
                showDetail();
            }

        }

        /// <summary>
        /// Selecting by position raises ItemSelected again, which reselects the primary insured and
        /// reprices.
        /// </summary>
        private void SetInsuredToPrimary()
        {
            var adapter = (ArrayAdapter)spRadiotherapyInsuredType.Adapter;
            spRadiotherapyInsuredType.SetSelection(adapter.GetPosition(GetPrimaryInsured().ToString()));
        }

        /// <summary>
        /// Rebuilds the single radiotherapy rider and its basic plan endorsement from the current
        /// selections, then shows the premium.
        /// </summary>
        private void manageRider()
        {
            Rider rider = null;

            if (selectedInsured == null || selectedInsured.CancerPlanType == string.Empty
                    || selectedInsured.CancerPlanType == null || selectedInsured.CancerPlanType.Length == 0)
            {
                // Nothing is priced until the insured has a plan type.
                return;
            }
            // Riders and endorsements are cleared first so each reprice leaves exactly one rider
            // and one endorsement.
            selectedInsured.clearCancerRiders();
            selectedInsured.clearCancerEndorsements();

            var selFaceValue = LocalCommon.removeCurrencySymbols(spRadiotherapyFaceVal.SelectedItem.ToString());

            var prodType = selectedInsured.CancerPlanType;
            rider = null;
            // decimal.Parse uses the current culture and throws if the face value text still holds
            // anything other than a number.
            rider = new Rider(prodType, "Radiotherapy", decimal.Parse(selFaceValue));
            selectedInsured.addCancerRider(rider);
            
            var endorsement = new Endorsement.Builder(EndorsementType.BasicPlan)
                .WithFaceAmount(rider.FaceValue).WithPremium(rider.Premium)
                .WithCancerType(prodType.ToUpper()).withPlanCode(rider.PlanCode)
                .Build();
            selectedInsured.addCancerEndorsement(endorsement);

            var premium = selectedInsured.computeCancerPremium();

            // A premium of zero or less shows as INVALID instead of an amount; a valid one is
            // rounded half away from zero, e.g. 12.345 shows as 12.35.
            txtPremium.Text = "Premium: " + (premium > 0 ? Math.Round(premium, 2, MidpointRounding.AwayFromZero).ToString("c2") : "INVALID");
        }

        /// <summary>
        /// Builds the form payload from the priced riders and opens the application; with no rider,
        /// nothing happens.
        /// </summary>
        private void CreateApplication()
        {
            if (selectedInsured.getCancerRiders().Count > 0)
            {
                JsonArray policyObj = selectedInsured.JsonMetaInfo();
                JsonArray rider = new JsonArray();

                decimal totalpremium = 0.0M;

                // The header row comes first, then one row per rider, then a Total row with the
                // premium in the fourth column.
                rider.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));

                foreach (var riderItem in selectedInsured.getCancerRiders())
                {
                    rider.Add(riderItem.JsonInfo());
                    totalpremium += riderItem.Premium;
                }

                rider.Add(new JsonArray { "Total", string.Empty, string.Empty, totalpremium.ToString("c2") });

                var endorsements = EndorsementsJsonArray();

                JsonObject jObj = new JsonObject();
                var FormDataBuilder = new FormDataBuilder(jObj);


                FormDataBuilder.addMetaInfo(policyObj)
                    .addRiders(rider)
                    .addEndorsements(endorsements)
                    .primaryInsuredSex(Person.Genders.Male == selectedInsured.Gender)
                    .primaryInsuredDOB(selectedInsured.DateOfBirth)
                    .primaryInsuredPolicyAge(selectedInsured.PolicyAge())
                    .setPremium(Math.Round(totalpremium, 2))
                    .setPremiumToCollect(Math.Round(totalpremium, 2))
                    .addPlan(GetPolicyPlanCode())
                    .addNewPlan(GetPolicyPlanCode())
                    .addPlanName("Radiotherapy")
                    .addKeyValuePair("cancer_plan_type", selectedInsured.CancerPlanType.ToUpper());


                // Couple and Family plans also send the spouse as secondary insured; Single Parent
                // does not.
                if (string.Equals(selectedInsured.CancerPlanType, "COUPLE", StringComparison.OrdinalIgnoreCase) || string.Equals(selectedInsured.CancerPlanType, "FAMILY", StringComparison.OrdinalIgnoreCase))
                {
                    FormDataBuilder.addSecondaryInsured(GetSpouseInsured().Gender == Person.Genders.Male, GetSpouseInsured().DateOfBirth, GetSpouseInsured().PolicyAge());
                }


                FormCreationActivity.With(Activity)
                        .WithData(jObj.ToString())
                        .WithName(GetFormName(GetFormNumber(selectedInsured.CancerPlanType.ToUpper())))
                        .WithForms(GetApplicableForms(selectedInsured.CancerPlanType.ToUpper()))
                        .ForClient(selectedInsured)
                        .Show();

            }
        }
        private JsonArray EndorsementsJsonArray()
        {
            JsonArray endorsements = new JsonArray();

            foreach (Endorsement item in selectedInsured.getCancerEndorsements())
            {
                endorsements.Add(item.ToJson());
            }

            return endorsements;
        }
        /// <summary>
        /// The map indexer throws on an unknown key, so the null branch runs only if a mapped value
        /// is null.
        /// </summary>
        private List<ApplicableForm> GetApplicableForms(string planType)
        {
            var forms = new List<ApplicableForm>();
            var eApplicationForm = this.PlanTypeToEApplicationForm[planType.ToUpper()];

            if (eApplicationForm != null)
            {
                forms.Add(ApplicableForm.GetRequiredForm(eApplicationForm));
            }
            else
            {
                forms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.CancerFirstDiagFamily));
            }

            return forms;
        }

        public string GetFormNumber(string planType)
        {
            var eApplicationForm = this.PlanTypeToEApplicationForm[planType.ToUpper()];
            if (eApplicationForm == null)
            {
                return EApplicationForm.RadiotherapyFamily.Number;
            }

            return eApplicationForm.Number;
        }

        /// <summary>
        /// Returns the first matching form name, or an empty string when the query finds no row.
        /// </summary>
        string GetFormName(string formNumber)
        {
            var contentUri = new QueryBuilder().queryForFormName(formNumber);
            ICursor cursor = ((Context)this.Activity).ContentResolver.Query(contentUri.ContentUri, contentUri.QueryParameters, contentUri.WhereClause, contentUri.WhereArgs, contentUri.OrderByClause);
            string empty = "";

            if (cursor.MoveToNext())
            {
                empty = cursor.GetString(cursor.GetColumnIndex("name"));
            }
            cursor.Close();

            return empty;
        }

        /// <summary>
        /// Shows a dialog with one row per rider, then a Total row summing their premiums.
        /// </summary>
        private void showDetail()
        {
            if (selectedInsured.getCancerRiders().Count > 0)
            {
                try
                {
                    decimal totalpremium;
                    totalpremium = 0.0M;
                    float ts = 20;
                    int pad_l = 35;
                    int pad_r = 35;

                    var inflater = (LayoutInflater)((Context)Activity).GetSystemService(Context.LayoutInflaterService);
                    var inflatedLlRiskDetailLayout = inflater.Inflate(Resource.Layout.dialog_calculator_detail, null);
                    var llRiskDetailLayout = inflatedLlRiskDetailLayout.FindViewById<LinearLayout>(Resource.Id.llRiskDetailLayout);
                    var tlRiskDetailLayout = llRiskDetailLayout.FindViewById<TableLayout>(Resource.Id.tlRiskDetailLayout);


                    var tvPlan = llRiskDetailLayout.FindViewById<TextView>(Resource.Id.txtPlanCaption);
                    tvPlan.SetTextSize(ComplexUnitType.Sp, ts);

                    var tvPlanCode = llRiskDetailLayout.FindViewById<TextView>(Resource.Id.txtPlanCodeCaption);
                    tvPlan.SetTextSize(ComplexUnitType.Sp, ts);
                    tvPlanCode.Text = "Plan Code : " + this.GetPolicyPlanCode();

                    var premiumTextView = new TextView((Context)this.Activity);
                    premiumTextView.SetPadding(pad_r, 10, 0, 0);
                    premiumTextView.SetTextSize(ComplexUnitType.Sp, ts);

                    var premLbl = new TextView((Context)this.Activity);
                    premLbl.SetTextSize(ComplexUnitType.Sp, ts);
                    premLbl.Text = "Total";

                    foreach (Rider rider in selectedInsured.getCancerRiders())
                    {
                        tvPlan.Text = rider.Plan;

                        var rowOne = new TableRow((Context)this.Activity);

                        var planTextView = new TextView((Context)this.Activity);
                        planTextView.Text = rider.RiderName.ToString();
                        planTextView.SetTextSize(ComplexUnitType.Sp, ts);
                        rowOne.AddView(planTextView);

                        var ratePer1kTextView = new TextView((Context)this.Activity);
                        ratePer1kTextView.Text = rider.Premium.ToString("c2");
                        ratePer1kTextView.SetTextSize(ComplexUnitType.Sp, ts);
                        ratePer1kTextView.SetPadding(pad_l, 0, pad_r, 0);
                        ratePer1kTextView.Gravity = GravityFlags.Right;
                        rowOne.AddView(ratePer1kTextView);

                        tlRiskDetailLayout.AddView(rowOne, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
                        totalpremium += rider.Premium;
                    }

                    var rowTwo = new TableRow((Context)this.Activity);
                    premiumTextView.Text = totalpremium.ToString("c2");

                    rowTwo.AddView(premLbl);
                    rowTwo.AddView(premiumTextView);

                    tlRiskDetailLayout.AddView(rowTwo, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

                    Android.App.AlertDialog.Builder alertDialog = new AlertDialog.Builder((Context)this.Activity);

                    alertDialog.SetView(llRiskDetailLayout);

                    alertDialog.Create().Show();

                }
                catch (Exception e)
                {
                    Console.WriteLine(TAG + " " + e.Message.ToString());

                }
            }
        }

        private void showWaitDialog()
        {


        }
        private void dismissWaitDialog()
        {

        }

        /// <summary>
        /// Returns the last three characters of the plan code, e.g. "ABC123" gives "123". The basic
        /// rider is preferred; otherwise the first rider is used, and a code of three characters or
        /// fewer is returned whole.
        /// </summary>
        private string GetPolicyPlanCode()
        {
            var rider = selectedInsured.getCancerRiders().Where(r => r.RiderName.IndexOf("BASIC", StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();

            if (rider?.PlanCode.Length > 3)
            {
                return rider.PlanCode.Substring((rider.PlanCode.Length - 3));
            }

            rider = selectedInsured.getCancerRiders().FirstOrDefault();

            if (rider.PlanCode.Length > 3)
            {
                return rider.PlanCode.Substring((rider.PlanCode.Length - 3));
            }

            return rider.PlanCode;
        }

    }
}
