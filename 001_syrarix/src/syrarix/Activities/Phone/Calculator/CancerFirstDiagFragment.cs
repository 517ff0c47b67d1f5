using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using SyraRix.Adapters;
using PelvoFen;
using PelvoFen.Domain.Calculator;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using static formbuilder.repositories.FormProvider;
using SyraRix.Activities.Phone.Calculator;

namespace SyraRix.Activities.Phone.Calculator
{
    [Activity(Label = "My Activity")]
    public class CancerFirstDiagFragment : BaseFragmentActivity
    {
        private bool TypesLoaded = false;
        private const string TAG = "CancerDiag/";

        public CancerFirstDiagFragment() : base(Resource.Layout.Calculator_Cancer_First_Diag) { }

        PelvoFen.Domain.Calculator.Person selectedInsured = null;

        Spinner spCancerInsuredType, spCancerProdType, spFirstCancerDiagFaceVal;
        TextView txtPremium;
        TextView txtShowDetail;
        TextView txtCreateCancerApp;
        ProgressDialog dialog = null;
        /// <summary>
        /// Keys are upper case; lookups upper-case the plan type before indexing.
        /// </summary>
        private readonly Dictionary<string, EApplicationForm> PlanTypeToEApplicationForm = new Dictionary<string, EApplicationForm>
        {
            { "INDIVIDUAL", EApplicationForm.CancerFirstDiagInd },
            { "COUPLE", EApplicationForm.CancerFirstDiagCouple },
            { "FAMILY", EApplicationForm.CancerFirstDiagFamily },
            { "SINGLE PARENT", EApplicationForm.CancerFirstDiagSP }
        };

        private const int MAX_RIDERS_ALLOW = 5;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override void CreateControlsReference()
        {
            txtPremium = mViewGroup.FindViewById<TextView>(Resource.Id.txtPremium);
            txtShowDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtShowDetail);
            txtCreateCancerApp = mViewGroup.FindViewById<TextView>(Resource.Id.txtCreateCancerApplication);
            spCancerInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spCancerInsuredType);
            spCancerProdType = mViewGroup.FindViewById<Spinner>(Resource.Id.spCancerProdType);
            spFirstCancerDiagFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spFirstCancerDiagFaceVal);
        }

        public override void BindSpinners()
        {
            try
            {
                // The insured spinner lists every person in mInsuredList; selecting one triggers
                // the first ItemSelected, which loads the product types.
                var insuredListAdapter = new CalculatorInsuredListAdapter(Activity, mInsuredList.ToList());
                insuredListAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
                spCancerInsuredType.Adapter = insuredListAdapter;
                // Starts with the individual face value list until a plan type is picked.
                spFirstCancerDiagFaceVal.Adapter = CreateFaceValAdapter("FCDInd");
            }
            catch (Exception ex){
                Console.WriteLine(ex.ToString());
            }
        }

        private ArrayAdapter<string> CreateFaceValAdapter(string rider)
        {
            var adapter = new CalculatorStringListAdapter(Activity, PelvoFen.Domain.Calculator.DBTransactions.getFaceValues(rider));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            return adapter;
        }

        public override void SetHandles()
        {
            spCancerInsuredType.ItemSelected += SpinnerItemSelected;
            spCancerProdType.ItemSelected += SpinnerItemSelected;
            spFirstCancerDiagFaceVal.ItemSelected += SpinnerItemSelected;
            txtShowDetail.Click += ClickListener;
            txtCreateCancerApp.Click += (sender, e) => CreateApplication();
        }

        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinnerSender = (Spinner)sender;
            var spinnerSelected = spinnerSender.GetItemAtPosition(e.Position).ToString();
            var spinnerId = spinnerSender.Id;
            switch (spinnerId)
            {
                case Resource.Id.spCancerInsuredType:
                    foreach (PelvoFen.Domain.Calculator.Person per in mInsuredList)
                    {
                        if (per.ToString().Equals(spinnerSelected))
                        {
                            selectedInsured = per;
                            selectedInsured.InsuredsList = mInsuredList;
                            selectedInsured.MenuDescSelected = mMenuDescSelected;
                            if (spCancerProdType.SelectedItem != null)
                            {
                                selectedInsured.CancerPlanType = spCancerProdType.SelectedItem.ToString();
                                selectedInsured.ProductDescSelected = spCancerProdType.SelectedItem.ToString();
                            }
                            break;
                        }
                    }

                    //load products type once
                    if (!TypesLoaded)
                    {
                        var cancerAdapter = new CalculatorStringListAdapter(Activity, 
                            PelvoFen.Domain.Calculator.DBTransactions.getAllProductsDesc(selectedInsured));
                        cancerAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
                        spCancerProdType.Adapter = cancerAdapter;
                        TypesLoaded = true;
                    }
                    break;
                case Resource.Id.spCancerProdType:
                    if (selectedInsured != null)
                    {
                        // Couple, family and single parent plans are always quoted on the primary
                        // insured, so the insured spinner is locked and moved back to the primary
                        // person.
                        if (String.Equals(spinnerSelected, "COUPLE", StringComparison.OrdinalIgnoreCase) || String.Equals(spinnerSelected, "FAMILY", StringComparison.OrdinalIgnoreCase) || spinnerSelected.ToUpper() == "SINGLE PARENT")
                        {
                            spCancerInsuredType.Enabled = false;
                            // Compared by display string, since the spinner holds the same text
                            // that Person.ToString produces.
                            if (selectedInsured.ToString() != GetPrimaryInsured().ToString())
                            {
                                // SetSelection raises ItemSelected again for the insured spinner,
                                // which re-runs this handler and manageRider with the primary
                                // insured.
                                SetInsuredToPrimary();
                            }
                        }
                        else
                            spCancerInsuredType.Enabled = true;

                        selectedInsured.CancerPlanType = spinnerSelected;
                        selectedInsured.ProductDescSelected = spinnerSelected;
                        ((CalculatorInsuredListAdapter)spCancerInsuredType.Adapter).NotifyDataSetChanged();

                        // Each plan type has its own face value list; an unmatched plan type
                        // leaves riderCode empty.
                        string riderCode = String.Empty;
                        switch (spinnerSelected.ToUpper())
                        {
                            case "INDIVIDUAL":
                                riderCode = "FCDInd";
                                break;
                            case "COUPLE":
                                riderCode = "FCDCoup";
                                break;
                            case "SINGLE PARENT":
                                riderCode = "FCDSp";
                                break;
                            case "FAMILY":
                                riderCode = "FCDFam";
                                break;
                        }
                        spFirstCancerDiagFaceVal.Adapter = CreateFaceValAdapter(riderCode);
                    }
                    break;
            }
            // Runs after every spinner change, including the insured spinner, so the premium
            // always reflects the current three selections.
            manageRider();
        }

        private void ClickListener(object sender, EventArgs e)
        {
            var view = (View)sender;
            switch (view.Id)
            {
                case Resource.Id.txtShowDetail:
                    showDetail();
                    break;
            }
        }

        private void SetInsuredToPrimary()
        {
            var insuredAdapter = (ArrayAdapter)spCancerInsuredType.Adapter;
            spCancerInsuredType.SetSelection(insuredAdapter.GetPosition(GetPrimaryInsured().ToString()));
        }

        private void manageRider()
        {
            Rider rider = null;
            // No quote is made until a plan type has been chosen for the selected insured.
            if (selectedInsured == null || selectedInsured.CancerPlanType == String.Empty || selectedInsured.CancerPlanType == null || selectedInsured.CancerPlanType.Length == 0)
                return;

            String planType = selectedInsured.CancerPlanType;
            // Riders and endorsements are rebuilt from scratch each time, so the insured only ever
            // carries the single 1st Cancer Diagnosis rider for the current selection.
            selectedInsured.clearCancerRiders();
            selectedInsured.clearCancerEndorsements();

            // Currency symbols are stripped so decimal.Parse sees a plain number; a face value
            // that still is not numeric throws FormatException.
            String faceValStr = PelvoFen.Domain.Calculator.LocalCommon.removeCurrencySymbols(spFirstCancerDiagFaceVal.SelectedItem.ToString());
            rider = new Rider(planType, "1st Cancer Diagnosis", decimal.Parse(faceValStr));
            selectedInsured.addCancerRider(rider);
            selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.BasicPlan)
                    .WithFaceAmount(rider.FaceValue)
                    .WithPremium(rider.Premium)
                    .WithCancerType(planType.ToUpper())
                    .withPlanCode(rider.PlanCode)
                    .Build());

            decimal totalPremium = selectedInsured.computeCancerPremium();
            // A zero or negative computed premium is shown as INVALID instead of an amount.
            // Rounding is half away from zero, e.g. 12.345 becomes 12.35.
            txtPremium.Text = "Premium: " + (totalPremium > 0 ? Math.Round(totalPremium, 2, MidpointRounding.AwayFromZero).ToString("c2") : "INVALID");
        }

        private void CreateApplication()
        {
            // Nothing happens until manageRider has added a rider, i.e. an insured and plan type
            // have been chosen.
            if (selectedInsured.getCancerRiders().Count > 0)
            {
                var metaInfoArray = selectedInsured.JsonMetaInfo();
                var endArray = EndorsementsJsonArray();
                decimal premiumTotal = 0.0m;
                JsonArray ridersJsonArray = new JsonArray();
                // The first row is the column header; each rider row follows, then a total row
                // with the premium in the fourth column.
                ridersJsonArray.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));
                foreach (Rider r in selectedInsured.getCancerRiders())
                {
                    ridersJsonArray.Add(r.JsonInfo());
                    premiumTotal += r.Premium;
                }

                ridersJsonArray.Add(new JsonArray("Total", string.Empty, string.Empty,
                                premiumTotal.ToString("c2")));
                
                var premium = new JsonObject();
                // The builder writes into the premium JsonObject, whose text is then passed as the
                // form data.
                var formDataBuilder = new FormDataBuilder(premium);
                formDataBuilder.addMetaInfo(metaInfoArray).addRiders(ridersJsonArray).addEndorsements(endArray)
                    .primaryInsuredSex(selectedInsured.Gender == Person.Genders.Male)
                    .primaryInsuredDOB(selectedInsured.DateOfBirth)
                    .primaryInsuredPolicyAge(selectedInsured.PolicyAge())
                    .setPremium(Math.Round(premiumTotal, 2))
                    .setPremiumToCollect(Math.Round(premiumTotal, 2))
                    .addPlan(GetPolicyPlanCode())
                    .addNewPlan(GetPolicyPlanCode())
                    .addPlanName("1st Cancer Diagnosis")
                    .addKeyValuePair("cancer_plan_type", selectedInsured.CancerPlanType.ToUpper());

                // Only couple and family plans carry a secondary insured; single parent and
                // individual plans send the primary only.
                if (String.Equals(selectedInsured.CancerPlanType, "COUPLE", StringComparison.OrdinalIgnoreCase) || String.Equals(selectedInsured.CancerPlanType, "FAMILY", StringComparison.OrdinalIgnoreCase))
                {
                    // GetSpouseInsured is called three times; each call must return the same
                    // person for consistent sex, birth date and age.
                    formDataBuilder.addSecondaryInsured(GetSpouseInsured().Gender == Person.Genders.Male,
                        GetSpouseInsured().DateOfBirth,
                        GetSpouseInsured().PolicyAge());
                }

                // The form name comes from the content provider lookup for the plan's form number;
                // an unmatched number yields an empty name.
                FormCreationActivity.With(Activity)
                    .WithData(premium.ToString())
                    .WithName(GetFormName(GetFormNumber(selectedInsured.CancerPlanType.ToUpper())))
                    .WithForms(GetApplicableForms(selectedInsured.CancerPlanType.ToUpper()))
                    .ForClient(selectedInsured)
                    .Show();
            }
        }

        private JsonArray EndorsementsJsonArray()
        {
            var endArray = new JsonArray();
            foreach (Endorsement e in selectedInsured.getCancerEndorsements())
            {
                endArray.Add(e.ToJson());
            }
            return endArray;
        }

        private List<ApplicableForm> GetApplicableForms(string planType)
        {
            var applicableForms = new List<ApplicableForm>();

            // Same lookup as GetFormNumber: an unknown plan type throws here rather than falling
            // back to the family form.
            EApplicationForm form = PlanTypeToEApplicationForm[planType.ToUpper()];

            if(form != null)
            {
                applicableForms.Add(ApplicableForm.GetRequiredForm(form));
            } else
            {
                applicableForms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.CancerFirstDiagFamily));
            }

            return applicableForms;
        }

        public string GetFormNumber(string planType)
        {
            // The indexer throws KeyNotFoundException for a plan type outside the four keys, so
            // the null branch below is reached only if a key maps to null.
            EApplicationForm form = PlanTypeToEApplicationForm[planType.ToUpper()];
            if (form == null)
            {
                return EApplicationForm.CancerFirstDiagFamily.Number;
            }
            return form.Number;
        }

        private string GetFormName(string formNumber)
        {
            var query = new QueryBuilder().queryForFormName(formNumber);

            ICursor cursor = Activity.ContentResolver.Query(query.ContentUri, query.QueryParameters, query.WhereClause,
                                query.WhereArgs, query.OrderByClause);

            string name = "";
            // Only the first matching row is read; with no match the name stays empty.
            if (cursor.MoveToNext())
            {
                name = cursor.GetString(cursor.GetColumnIndex("name"));
            }
            // The cursor is closed on every normal path, but an exception from GetString would
            // skip this.
            cursor.Close();
            return name;
        }

        private void showDetail()
        {
            // The detail table needs at least one rider; without one the click does nothing.
            if (selectedInsured.getCancerRiders().Count > 0)
            {
                try
                {
                    decimal totalPremium = 0.0m;
                    var riderDetailLayout = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).
                                                Inflate(Resource.Layout.Calculator_Covid_Rider_Detail, null)
                                                .FindViewById<LinearLayout>(Resource.Id.layout);

                    TableLayout table = riderDetailLayout.FindViewById<TableLayout>(Resource.Id.tableRiderDetails);
                    TextView txtViewPlan = riderDetailLayout.FindViewById<TextView>(Resource.Id.txtPlan);
                    TextView txtViewPlanCode = riderDetailLayout.FindViewById<TextView>(Resource.Id.txtPlanCode);

                    float detailTextSize = 20.0f;
                    int leftPaddingRate = 35;
                    int rightPaddingRate = 35;

                    txtViewPlan.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                    txtViewPlanCode.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                    txtViewPlanCode.Text = "Plan Code : " + GetPolicyPlanCode();

                    TextView totalPremLabel;

                    TextView totalPremView = new TextView(Activity);
                    totalPremView.SetPadding(rightPaddingRate, 10, 0, 0);
                    totalPremView.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                    totalPremLabel = new TextView(Activity);
                    totalPremLabel.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                    totalPremLabel.Text = "Total";

                    foreach (Rider r in selectedInsured.getCancerRiders())
                    {
                        // With several riders this label ends up showing the plan of the last one.
                        txtViewPlan.Text = r.Plan;

                        TableRow tableRow = new TableRow(Activity);

                        TextView riderNameView = new TextView(Activity);
                        riderNameView.Text = r.RiderName.ToString();
                        riderNameView.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                        tableRow.AddView(riderNameView);

                        TextView riderPremView = new TextView(Activity);
                        riderPremView.Text = r.Premium.ToString("c2");
                        riderPremView.SetTextSize(ComplexUnitType.Sp, detailTextSize);
                        riderPremView.SetPadding(leftPaddingRate, 0, rightPaddingRate, 0);
                        riderPremView.Gravity = GravityFlags.Right;
                        tableRow.AddView(riderPremView);

                        // One row per rider with its name and premium, followed by a single Total
                        // row summing the same premiums.
                        table.AddView(tableRow, ViewGroup.LayoutParams.MatchParent,
                                                ViewGroup.LayoutParams.WrapContent);
                        totalPremium += r.Premium;
                    }

                    TableRow tableRow2 = new TableRow(Activity);
                    totalPremView.Text = totalPremium.ToString("c2");
                    tableRow2.AddView(totalPremLabel);
                    tableRow2.AddView(totalPremView);
                    table.AddView(tableRow2, ViewGroup.LayoutParams.MatchParent,
                                                ViewGroup.LayoutParams.WrapContent);

                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                    builder.SetView(riderDetailLayout);
                    builder.Create().Show();
                }
                catch (Exception e)
                {
                    // Any failure building the dialog is only logged, so the user sees no detail
                    // popup.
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

        private string GetPolicyPlanCode()
        {
            //Get Basic Rider Code
            var basicRider = selectedInsured.getCancerRiders().Where(r => r.RiderName
                                                .ToUpper().Contains("BASIC")).FirstOrDefault();         
            // Plan codes of three characters or fewer are not trimmed, e.g. a basic rider code
            // "XY123" yields "123" while "123" is returned unchanged. The basic rider is matched
            // by its name containing "BASIC", case-insensitively via ToUpper.
            if(basicRider != null && basicRider.PlanCode.Length > 3)
               return basicRider.PlanCode.Substring(basicRider.PlanCode.Length - 3);
            else
            {
                // Falls back to the first cancer rider; callers reach here only after checking
                // that at least one rider exists, otherwise defaultRider would be null.
                var defaultRider = selectedInsured.getCancerRiders().FirstOrDefault();
                return defaultRider.PlanCode.Length <= 3 ? defaultRider.PlanCode : defaultRider.PlanCode.Substring(defaultRider.PlanCode.Length - 3);
            }
        }
    }
}
