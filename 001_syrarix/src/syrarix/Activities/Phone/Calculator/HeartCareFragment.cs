using System;
using System.Collections.Generic;
using System.Linq;
using System.Json;

using Android.Views;
using Android.Widget;
using Android.OS;
using SyraRix.Adapters;
using PelvoFen.Domain.Calculator;
using PelvoFen;
using Android.App;
using Android.Content;

using formbuilder.repositories;

namespace SyraRix.Activities.Phone.Calculator
{
    /// <summary>
    /// Pricing screen for the heart-care plan. Every selection change rebuilds the insured's riders
    /// and endorsements from scratch through manageRider, so the premium always reflects the
    /// current controls.
    /// </summary>
    public class HeartCareFragment : BaseFragmentActivity
    {
        /// <summary>
        /// Set after the product spinner is first filled. Later insured changes keep the same
        /// product list.
        /// </summary>
        private bool TypesLoaded;
        private const string TAG = "Heart/";

        private Person selectedInsured;

        private Spinner spHeartInsuredType;
        private Spinner spHeartProdType;
        private Spinner spICFaceVal;
        private Spinner spFirstCancerDiagFaceVal;
        private Spinner spFirstHeartDiagFaceVal;

        private CheckBox chkIC;
        private CheckBox chkFirstCancerDiag;
        private CheckBox chkFirstHeartDiag;

        private TextView txtPremium;
        private TextView txtShowDetail;
        private TextView txtCreateHeartApp;

        private RadioButton optPlanA;
        private RadioButton optPlanB;

        public HeartCareFragment() : base(Resource.Layout.calculator_heart)
        {
 
        }

        public override void OnCreate(Bundle bundle)
        { 
            base.OnCreate(bundle);
        }


        public override void CreateControlsReference()
        {
            // Control ids must match the calculator_heart layout. FindViewById returns null for a
            // missing id, and SetHandles would then fail.
            this.txtPremium = mViewGroup.FindViewById<TextView>(Resource.Id.txtHeartCalcPremium);
            this.txtShowDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtHeartShowDetail);
            this.txtCreateHeartApp = mViewGroup.FindViewById<TextView>(Resource.Id.txtHeartCreateApp);

            this.spHeartInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spHeartInsuredType);
            this.spHeartProdType = mViewGroup.FindViewById<Spinner>(Resource.Id.spHeartProdType);

            this.spICFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spHeartIC);
            this.spFirstCancerDiagFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spHeartFCD);
            this.spFirstHeartDiagFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spHeartFHD);

            this.optPlanA = mViewGroup.FindViewById<RadioButton>(Resource.Id.optHeartPlanA);
            this.optPlanB = mViewGroup.FindViewById<RadioButton>(Resource.Id.optHeartPlanB);
            // Plan A is the default variant, so the first price shown is a Plan A code.
            optPlanA.Checked = true;

            this.chkIC = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkHeartIC);
            this.chkFirstCancerDiag = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkHeartFCD);
            this.chkFirstHeartDiag = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkHeartFHD);
        }

        public override void BindSpinners()
        {
            try
            {
                // The insured list is copied with ToList, so the adapter holds its own list and
                // does not share mInsuredList.
                CalculatorInsuredListAdapter insuredAdapter = new CalculatorInsuredListAdapter(base.Activity, mInsuredList.ToList());
                insuredAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spHeartInsuredType.Adapter = insuredAdapter;
                ArrayAdapter<string> faceValues = CreateFaceValAdapter("HeartIC");
                ArrayAdapter<string> faceValues2 = CreateFaceValAdapter("HeartFCD");
                ArrayAdapter<string> faceValues3 = CreateFaceValAdapter("HeartFHD");
                this.spICFaceVal.Adapter = faceValues;
                this.spFirstCancerDiagFaceVal.Adapter = faceValues2;
                this.spFirstHeartDiagFaceVal.Adapter = faceValues3;
            }
            catch (Exception error)
            {
                // On failure the exception is only logged. Any spinner not yet bound stays empty,
                // and later calls that read its SelectedView get nothing.
                Console.WriteLine(error.ToString());
            }
        }

        private ArrayAdapter<string> CreateFaceValAdapter(string rider)
        {
            CalculatorStringListAdapter adapter = new CalculatorStringListAdapter(Activity, DBTransactions.getFaceValues(rider));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        #region UI CONTROLS EVENT HANDLERS SECTION

        public override void SetHandles()
        {
            this.spHeartInsuredType.ItemSelected += this.SpinnerItemSelected;
            this.spHeartProdType.ItemSelected += this.SpinnerItemSelected;

            this.spICFaceVal.ItemSelected += this.SpinnerItemSelected;
            this.spFirstCancerDiagFaceVal.ItemSelected += this.SpinnerItemSelected;
            this.spFirstHeartDiagFaceVal.ItemSelected += this.SpinnerItemSelected;

            this.chkIC.Click += this.ClickListener;
            this.chkFirstCancerDiag.Click += this.ClickListener;
            this.chkFirstHeartDiag.Click += this.ClickListener;

            this.optPlanA.Click += this.ClickListener;
            this.optPlanB.Click += this.ClickListener;

            this.txtShowDetail.Click += this.ClickListener;
            // Creating the application goes through CreateApplication rather than ClickListener,
            // because it does not rebuild riders first.
            this.txtCreateHeartApp.Click += (object sender, EventArgs e) => { CreateApplication(); };
            // Starts with every optional coverage unchecked and its face-value spinner disabled.
            EnableControls(true);
        }

        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;

            // The insured is matched by display text. If two people share the same ToString, the
            // first one in the list wins.
            string item = spinner.GetItemAtPosition(e.Position).ToString();
            int itemId = spinner.Id;

            switch (itemId)
            {
                case Resource.Id.spHeartInsuredType:
                    foreach (Person person in mInsuredList)
                    {
                        if (person.ToString().Equals(item))
                        {
                            selectedInsured = person;
                            // The full list and the menu description are attached to the chosen
                            // person so that product lookup and premium code can see the other
                            // insureds.
                            selectedInsured.InsuredsList = mInsuredList;
                            selectedInsured.MenuDescSelected = mMenuDescSelected;
                            // The product spinner is empty on the first insured selection, so the
                            // plan type is copied only once it exists.
                            if (spHeartProdType.SelectedItem != null)
                            {
                                selectedInsured.CancerPlanType = spHeartProdType.SelectedItem.ToString();
                                selectedInsured.ProductDescSelected = spHeartProdType.SelectedItem.ToString();
                            }
                            break;
                        }
                    }

                    // Products are looked up only for the first insured selected. Changing the
                    // insured later keeps the list built for that first person.
                    if (!TypesLoaded)
                    {
                        IList<string> plansToDisplay = DBTransactions.getAllProductsDesc(selectedInsured);
                        CalculatorStringListAdapter adapter = new CalculatorStringListAdapter(this.Activity, plansToDisplay);
                        adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        spHeartProdType.Adapter = adapter;
                        this.TypesLoaded = true;
                    }

                    break;
                case Resource.Id.spHeartProdType:
                    {
                        if (selectedInsured != null)
                        {
                            // A Family plan is priced on the primary insured. The insured spinner
                            // is locked and moved to the primary. SetSelection raises ItemSelected
                            // again, which reruns this handler with the primary.
                            if (item.ToUpper() == "FAMILY")
                            {
                                spHeartInsuredType.Enabled = false;
                                if (selectedInsured.ToString() != GetPrimaryInsured().ToString())
                                {
                                    SetInsuredToPrimary();
                                }
                            }
                            else
                            {
                                spHeartInsuredType.Enabled = true;
                            }
                            selectedInsured.CancerPlanType = item;
                            selectedInsured.ProductDescSelected = item;
                            // EnableControls also unchecks every optional coverage. Changing the
                            // product therefore always drops the riders the user had added.
                            // Coverages can be chosen only up to age 65.
                            EnableControls(selectedInsured.Age <= 65);
                            ((CalculatorInsuredListAdapter)this.spHeartInsuredType.Adapter).NotifyDataSetChanged();
                        }
                    }
                    break;
            }
            // Runs after either spinner changes, including the face-value spinners, so a new face
            // amount is priced right away.
            this.manageRider();
        }

        private void ClickListener(object sender, EventArgs e)
        {
            switch (((View)sender).Id)
            {
                case Resource.Id.optHeartPlanA:
                    this.manageRider();
                    break;
                case Resource.Id.optHeartPlanB:
                    this.manageRider();
                    break;
                case Resource.Id.chkHeartIC:
                    {
                        // The face-value spinner is usable only while its coverage is checked.
                        this.spICFaceVal.Enabled = this.chkIC.Checked;
                        this.manageRider();
                    }
                    break;
                case Resource.Id.chkHeartFCD:
                    {
                        this.spFirstCancerDiagFaceVal.Enabled = this.chkFirstCancerDiag.Checked;
                        this.manageRider();
                    }
                    break;
                case Resource.Id.chkHeartFHD:
                    {
                        this.spFirstHeartDiagFaceVal.Enabled = this.chkFirstHeartDiag.Checked;
                        this.manageRider();
                    }
                    break;
                // Taps on these views need no action. They are listed so that they fall through
                // harmlessly.
                case Resource.Id.txtHeartCalcPremium:
                case Resource.Id.spHeartIC:
                case Resource.Id.spHeartFCD:
                case Resource.Id.spHeartFHD:
                    break;
                case Resource.Id.txtHeartShowDetail:
                    this.showDetail();
                    break;
            }
        }
        /// <summary>
        /// value controls only the checkboxes. The face-value spinners are always disabled and all
        /// boxes unchecked, so no rider stays selected across a reset.
        /// </summary>
        private void EnableControls(bool value)
        {
            chkFirstCancerDiag.Enabled = value;
            chkFirstHeartDiag.Enabled = value;
            chkIC.Enabled = value;
            spFirstCancerDiagFaceVal.Enabled = false;
            spFirstHeartDiagFaceVal.Enabled = false;
            spICFaceVal.Enabled = false;
            chkFirstCancerDiag.Checked = false;
            chkFirstHeartDiag.Checked = false;
            chkIC.Checked = false;
        }

        #endregion

        private void SetInsuredToPrimary()
        {
            // The cast assumes the insured adapter derives from ArrayAdapter. GetPosition finds
            // the primary by its display string.
            ArrayAdapter primaryAdapter = (ArrayAdapter)spHeartInsuredType.Adapter;
            spHeartInsuredType.SetSelection(primaryAdapter.GetPosition(GetPrimaryInsured().ToString()));
        }

        #region RIDERS SECTION

        /// <summary>
        /// Rebuilds the basic plan and each checked coverage, then shows the total. It returns
        /// early when there is no insured or no plan type, and the previous premium text then stays
        /// on screen.
        /// </summary>
        private void manageRider()
        {
            Rider selectedPlan = null;

            if (selectedInsured == null || selectedInsured.CancerPlanType == string.Empty ||
                selectedInsured.CancerPlanType == null || selectedInsured.CancerPlanType == String.Empty)
            {
                return;
            }

            string planTypeDescription = selectedInsured.CancerPlanType;
            
            // Riders and endorsements are cleared first because this runs on every change. Without
            // the clear, each call would add duplicate entries and inflate the premium.
            selectedInsured.clearCancerRiders();
            selectedInsured.clearCancerEndorsements();

            // For Family with a spouse, the age band comes from the primary insured. Otherwise it
            // comes from the selected insured. Ages up to 64 use the "Heart 64" codes and ages 65
            // to 70 use the "Heart 70" codes. For example, age 66 on Plan B gives "Heart 70 B".
            if (String.Equals(planTypeDescription, "Family", StringComparison.OrdinalIgnoreCase)
                && GetPrimaryInsured().HasSpouse && GetPrimaryInsured().Age <= 64)
            {
                var planCodePrefix = optPlanA.Checked ? "Heart 64 A" : "Heart 64 B";
                    selectedPlan = null;
                    // The basic plan is created with a face value of 1. Its premium comes from the
                    // Rider itself.
                    selectedPlan = new Rider(planTypeDescription, planCodePrefix, 1);
            }
            else if (selectedInsured.Age <= 64)
            {
                var planCodePrefix = optPlanA.Checked ? "Heart 64 A" : "Heart 64 B";
                    selectedPlan = null;
                    selectedPlan = new Rider(planTypeDescription, planCodePrefix, 1);
            }
            else if (selectedInsured.Age <= 70)
            {
                var planCodePrefix = optPlanA.Checked ? "Heart 70 A" : "Heart 70 B";
                    selectedPlan = null;
                    selectedPlan = new Rider(planTypeDescription, planCodePrefix, 1);
            }

            // Past 70 there is no basic plan, and the premium then shows as INVALID.
            if (selectedPlan != null)
            {
                selectedInsured.addCancerRider (selectedPlan);
                // Each rider gets a matching endorsement carrying the same face amount, premium and
                // plan code. The form builder sends these as the endorsement list.
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.BasicPlan)
                                                                    .WithFaceAmount(selectedPlan.FaceValue)
                                                                    .WithPremium(selectedPlan.Premium)
                                                                    .WithCancerType(planTypeDescription.ToUpper())
                                                                    .withPlanCode(selectedPlan.PlanCode)
                                                                    .Build());
            }

            if (chkIC.Checked)
            {
                // The face amount is read from the spinner's displayed text after currency symbols
                // are stripped. decimal.Parse throws if anything non-numeric remains.
                string _tempFaceValue = LocalCommon.removeCurrencySymbols(((TextView)spICFaceVal.SelectedView).Text);
                selectedPlan = null;
                selectedPlan = new Rider(planTypeDescription, "Heart IC", decimal.Parse(_tempFaceValue));
                selectedInsured.addCancerRider(selectedPlan);

                // A zero premium means the client does not qualify. The rider is removed and the
                // box is unchecked and disabled until EnableControls runs again after a product
                // change.
                if (selectedPlan.Premium > 0)
                {
                    selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.IntensiveCare)
                                                                        .WithFaceAmount(selectedPlan.FaceValue)
                                                                        .WithPremium(selectedPlan.Premium)
                                                                        .WithCancerType(planTypeDescription.ToUpper())
                                                                        .withPlanCode(selectedPlan.PlanCode)
                                                                        .Build());
                }
                else
                {
                    showRiderErrorToast("Intensive Care");
                    selectedInsured.deleteCancerRider(selectedPlan);
                    this.chkIC.Checked = false;
                    this.chkIC.Enabled = false;
                }
            }

            // Same qualify-or-remove rule as intensive care, using the "Heart FDC" code.
            if (chkFirstCancerDiag.Checked)
            {
                string _tempFaceValue = LocalCommon.removeCurrencySymbols(((TextView)spFirstCancerDiagFaceVal.SelectedView).Text);
                selectedPlan = null;
                selectedPlan = new Rider(planTypeDescription, "Heart FDC", decimal.Parse(_tempFaceValue));
                selectedInsured.addCancerRider(selectedPlan);

                if (selectedPlan.Premium > 0)
                {
                    selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.FirstCancerDiagnosis)
                                                                        .WithFaceAmount(selectedPlan.FaceValue)
                                                                        .WithPremium(selectedPlan.Premium)
                                                                        .WithCancerType(planTypeDescription.ToUpper())
                                                                        .withPlanCode(selectedPlan.PlanCode)
                                                                        .Build());
                }
                else
                {
                    showRiderErrorToast("First Cancer Diagnosis");
                    selectedInsured.deleteCancerRider(selectedPlan);
                    this.chkFirstCancerDiag.Checked = false;
                    this.chkFirstCancerDiag.Enabled = false;
                }
            }

            // Same qualify-or-remove rule, using the "Heart FDH" code.
            if (chkFirstHeartDiag.Checked)
            {
                string _tempFaceValue = LocalCommon.removeCurrencySymbols(((TextView)spFirstHeartDiagFaceVal.SelectedView).Text);
                selectedPlan = null;
                selectedPlan = new Rider(planTypeDescription, "Heart FDH", decimal.Parse(_tempFaceValue));
                selectedInsured.addCancerRider(selectedPlan);

                if (selectedPlan.Premium > 0)
                {
                    selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.FirstHeartDiagnosis)
                                                                        .WithFaceAmount(selectedPlan.FaceValue)
                                                                        .WithPremium(selectedPlan.Premium)
                                                                        .WithCancerType(planTypeDescription.ToUpper())
                                                                        .withPlanCode(selectedPlan.PlanCode)
                                                                        .Build());
                }
                else
                {
                    showRiderErrorToast("First Heart Diagnosis");
                    selectedInsured.deleteCancerRider(selectedPlan);
                    this.chkFirstHeartDiag.Checked = false;
                    this.chkFirstHeartDiag.Enabled = false;
                }
            }

            decimal _computedPremium = selectedInsured.computeCancerPremium();

            // Midpoints round away from zero, so 12.345 is shown as $12.35. A total of zero or
            // less is shown as INVALID.
            this.txtPremium.Text = "Premium: " + ((_computedPremium > 0) ? Math.Round(_computedPremium, 2, MidpointRounding.AwayFromZero).ToString("c2") : "INVALID");
        }

        private void showRiderErrorToast(string riderName)
        {
            Toast.MakeText(Activity, "Client does not qualify for " + riderName, ToastLength.Long).Show();
        }

        #endregion


        private void CreateApplication()
        {
            // An application opens only with at least one rider and a positive premium. Otherwise
            // the toast below is shown.
            if (selectedInsured.getCancerRiders().Count > 0 && selectedInsured.computeCancerPremium() > 0)
            {

                JsonArray _metaInfo = selectedInsured.JsonMetaInfo();
                JsonArray _ridersArray = new JsonArray();
                decimal _totalPremium = 0.0M;

                // The rider table is a header row, then one row per rider, then a four-cell Total
                // row whose last cell is the summed premium.
                _ridersArray.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));

                foreach (Rider _rider in selectedInsured.getCancerRiders())
                {
                    _ridersArray.Add(_rider.JsonInfo());
                    _totalPremium += _rider.Premium;
                }

                // The total row has the same width as the header. The two blank cells keep the
                // premium in the last column.
                _ridersArray.Add(new JsonArray(new List<JsonValue>
                {
                    "Total",
                    string.Empty,
                    string.Empty,
                    _totalPremium.ToString("c2")
                }));

                JsonArray _endorsements = this.EndorsementsJsonArray();

                JsonObject _formData = new JsonObject();
                PelvoFen.FormDataBuilder coverBuilder = new PelvoFen.FormDataBuilder(_formData);
                coverBuilder.addMetaInfo(_metaInfo)
                    .addRiders(_ridersArray)
                    .addEndorsements(_endorsements)
                    .primaryInsuredSex(selectedInsured.Gender == Person.Genders.Male)
                    .primaryInsuredDOB(selectedInsured.DateOfBirth)
                    .primaryInsuredPolicyAge(selectedInsured.PolicyAge())
                    .setPremium(Math.Round(_totalPremium, 2))
                    .setPremiumToCollect(Math.Round(_totalPremium, 2))
                    .addPlan(GetPolicyPlanCode())
                    .addNewPlan(GetPolicyPlanCode())
                    .addPlanName("Heart Care")
                    .addKeyValuePair("cancer_plan_type", selectedInsured.CancerPlanType.ToUpper());


                // A second insured is sent only for a Family plan when the primary has a spouse.
                if (String.Equals(selectedInsured.CancerPlanType, "Family", StringComparison.OrdinalIgnoreCase)
                    && GetPrimaryInsured().HasSpouse)
                {
                    coverBuilder
                        .addSecondaryInsured(GetSpouseInsured().Gender == Person.Genders.Male, GetSpouseInsured().DateOfBirth, GetSpouseInsured().PolicyAge());
                }

                FormCreationActivity.With(Activity)
                    .WithData(_formData.ToString())
                    .WithName(GetFormName(GetFormNumber(String.Equals(selectedInsured.CancerPlanType, "Family", StringComparison.OrdinalIgnoreCase))))
                    .WithForms(GetApplicableForms(String.Equals(selectedInsured.CancerPlanType, "Family", StringComparison.OrdinalIgnoreCase)))
                    .ForClient(selectedInsured)
                    .Show();
            }
            else
            {
                Toast.MakeText(Activity, "Premium amount cannot be $0.00", ToastLength.Long).Show();
            }
        }

        private JsonArray EndorsementsJsonArray()
        {
            JsonArray _endorsements = new JsonArray();

            foreach (Endorsement endorsement in selectedInsured.getCancerEndorsements())
            {
                _endorsements.Add(endorsement.ToJson());
            }
            return _endorsements;
        }

        private List<ApplicableForm> GetApplicableForms(bool needSecondaryInsured)
        {
            List<ApplicableForm> forms = new List<ApplicableForm>();
            if (needSecondaryInsured)
            {
                forms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.HeartCareFamily));
            }
            else
            {
                forms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.HeartCareInd));
            }
            return forms;
        }

        public string GetFormNumber(bool needSecondaryInsured)
        {
            if (needSecondaryInsured)
            {
                return EApplicationForm.HeartCareFamily.Number;
            }
            else
            {
                return EApplicationForm.HeartCareInd.Number;
            }
        }

        /// <summary>
        /// Returns an empty string when the content provider has no row for the form number. The
        /// cursor is closed in both cases.
        /// </summary>
        private string GetFormName(string formNumber)
        {
            // Determine query parameters and invoke the content provider
            FormProvider.QueryBuilder _queryBuilder = new FormProvider.QueryBuilder();
            ContentProviderQueryDTO _query = _queryBuilder.queryForFormName(formNumber);

            Android.Database.ICursor _cursor = this.Activity.ContentResolver.Query(_query.ContentUri, _query.QueryParameters,
                _query.WhereClause, _query.WhereArgs, _query.OrderByClause);

            string _formName = "";

            // Only the first matching row is used.
            if (_cursor.MoveToNext())
            {
                _formName = _cursor.GetString(_cursor.GetColumnIndex("name"));
            }
            _cursor.Close();

            return _formName;
        }

        private void showDetail()
        {

            // Nothing is shown when no riders exist. Errors while building the dialog are only
            // logged.
            if (selectedInsured.getCancerRiders().Count > 0)
            {

                try
                {
                    decimal _totalPremium = 0.0M;
                    float _dialogTextSize = 20.0F;
                    int _riderAmountleftPaddingValue = 35,
                        _riderAmountRightPaddingValue = 35;

                    LayoutInflater _layoutInflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

                    View _dialog = _layoutInflater.Inflate(Resource.Layout.modal_calc_name, null);

                    LinearLayout _linearLayout = _dialog.FindViewById<LinearLayout>(Resource.Id.linearmodal_calc_name);

                    TableLayout _tableLayout = _linearLayout.FindViewById<TableLayout>(Resource.Id.tableRiders);

                    TextView _txtAppNumber = _linearLayout.FindViewById<TextView>(Resource.Id.txtAppNumber);
                    _txtAppNumber.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);

                    TextView _txtName = _linearLayout.FindViewById<TextView>(Resource.Id.txtName);
                    _txtName.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);
                    _txtName.Text = "Plan Code : " + GetPolicyPlanCode();

                    TextView _txtTotalPremium = new TextView(Activity);
                    _txtTotalPremium.SetPadding(_riderAmountleftPaddingValue, 10, 0, 0);
                    _txtTotalPremium.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);

                    TextView _txtTotal = new TextView(Activity);
                    _txtTotal.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);
                    _txtTotal.Text = "Total";

                    foreach (Rider rider in selectedInsured.getCancerRiders())
                    {
                        // Overwritten on every pass, so the header ends up showing the last
                        // rider's Plan.
                        _txtAppNumber.Text = rider.Plan;

                        TableRow tableRow = new TableRow(Activity);

                        TextView _txtRiderDescription = new TextView(Activity);
                        _txtRiderDescription.Text = rider.RiderName.ToString();
                        _txtRiderDescription.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);
                        tableRow.AddView(_txtRiderDescription);

                        TextView _txtRiderAmount = new TextView(Activity);
                        _txtRiderAmount.Text = rider.Premium.ToString("c2");
                        _txtRiderAmount.SetTextSize(Android.Util.ComplexUnitType.Sp, _dialogTextSize);
                        _txtRiderAmount.SetPadding(_riderAmountleftPaddingValue, 0, _riderAmountRightPaddingValue, 0);
                        _txtRiderAmount.Gravity = GravityFlags.Right;
                        tableRow.AddView(_txtRiderAmount);

                        _tableLayout.AddView(tableRow, ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent);

                        // The dialog total is an unrounded sum of the rider premiums, formatted to
                        // two decimals.
                        _totalPremium += rider.Premium;
                    }

                    TableRow _totalRow = new TableRow(Activity);

                    _txtTotalPremium.Text = _totalPremium.ToString("c2");

                    _totalRow.AddView(_txtTotal);
                    _totalRow.AddView(_txtTotalPremium);

                    _tableLayout.AddView(_totalRow, ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent);
                    

                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                    builder.SetView(_linearLayout);
                    builder.Create().Show();
                }
                catch(Exception ex)
                {
                    Console.WriteLine(TAG + " " + ex.Message.ToString());
                }
            }
        }

        #region MODAL DIALOGS section

        private void showWaitDialog()
        {
        }

        private void dismissWaitDialog()
        {
        }

        #endregion

        /// <summary>
        /// The policy plan code is the last three characters of the basic rider's code, for example
        /// "XY123" becomes "123". Codes of three characters or fewer are returned whole. Without a
        /// basic rider, the first rider's code is used.
        /// </summary>
        string GetPolicyPlanCode()
        {
            Rider planLife = selectedInsured.getCancerRiders().Find(r => r.RiderName.ToUpper().Contains("BASIC"));
            if (planLife != null)
            {
                if (planLife.PlanCode.Length <= 3)
                    return planLife.PlanCode;
                else
                    return (planLife.PlanCode).Substring(planLife.PlanCode.Length - 3);
            }

            var planCode = selectedInsured.getCancerRiders().FirstOrDefault()?.PlanCode;
            if (planCode.Length <= 3)
                return planCode;
            else
                return planCode.Substring(planCode.Length - 3);

        }
    }
}
