using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Service.Voice;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SyraRix.Adapters;
using PelvoFen.Domain.Calculator;
using static formbuilder.repositories.FormProvider;

namespace SyraRix.Activities.Phone.Calculator
{
    [Activity(Label = "My Activity")]
    public class HomeServiceFragment : BaseFragmentActivity
    {
        Spinner spHSInsurerTypeLeft;
        Spinner spHSInsurerTypeRight;

        TextView spProdTextView1;
        TextView spProdTextView2;
        TextView txtHSFaceLeft1;
        TextView txtHSFaceRight1;
        TextView txtHSPremLeft1;
        TextView txtHSPremRight1;
        TextView txtHSLeftDetail;
        TextView txtHSRightDetail;
        TextView txtHSPremLeft2;
        TextView txtHSFaceLeft2;
        TextView txtHSPremLeft3;
        TextView txtHSFaceLeft3;
        TextView txtHSPremRight2;
        TextView txtHSFaceRight2;
        TextView txtHSPremRight3;
        TextView txtHSFaceRight3;
        TextView txtHSLeftProduct;
        TextView txtHSRightProduct;
        TextView txtPremTitleLeft;
        TextView txtFaceTitleLeft;
        TextView txtPremTitleRight;
        TextView txtFaceTitleRight;

        CheckBox chkWPLeft;
        CheckBox chkWPRight;
        CheckBox chkADLeft;
        CheckBox chkADRight;
        CheckBox chkDILeft;
        CheckBox chkDIRight;
        CheckBox chkPBLeft;
        CheckBox chkPBRight;
        CheckBox chkABLeft;
        CheckBox chkABRight;

        ProgressDialog dialog;

        public const string PAYOR_BENEFIT_DD = "Death and Disability";
        public const string PAYOR_BENEFIT_DEATH_ONLY = "Death Only";
        public const string DISABILITY_1 = "Plan I";
        public const string DISABILITY_2 = "Plan II";
        public const string DISABILITY_3 = "Plan III";
        public string[] PayorBenefitOptions = {PAYOR_BENEFIT_DD, PAYOR_BENEFIT_DEATH_ONLY};
        public string[] DIOptions = new string[] {DISABILITY_1, DISABILITY_2, DISABILITY_3};

        Client myClient = null;
        Client myClient2 = null;

        Person selectedIns1 = null;        
        Person selectedIns2 = null;

        QuickQuotePolicy selectedPlanPolicy1 = null;
        QuickQuotePolicy selectedPlanPolicy2 = null;

        const string TAG = "Home Service/";
       
        private string ProductDescSelectedLeft = String.Empty;
        private string ProductDescSelectedRight = String.Empty;
        private string PlanControlDescSelected = String.Empty;

        private const string CHOOSE_PRODUCT = "CHOOSE PRODUCT";
        private const string CHOOSE_PLAN = "CHOOSE PLAN";

        bool bFirstEnter = true;

        TextView txtCreateAppRight;
        TextView txtCreateAppLeft;

        enum TableSide
        {
            Left,
            Right
        };

        public HomeServiceFragment() : base(Resource.Layout.homeservicecalc)
        {
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override void CreateControlsReference()
        {
            spHSInsurerTypeLeft = mViewGroup.FindViewById<Spinner>(Resource.Id.spHSInsurerTypeLeft);
            txtHSLeftProduct = mViewGroup.FindViewById<TextView>(Resource.Id.spHSProductSelected1);
            txtHSLeftProduct.Text = CHOOSE_PRODUCT;
            txtHSFaceLeft1 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceLeft1);
            txtHSPremLeft1 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremLeft1);
            txtPremTitleLeft = mViewGroup.FindViewById<TextView>(Resource.Id.txtPremTitleLeft);
            txtFaceTitleLeft = mViewGroup.FindViewById<TextView>(Resource.Id.txtFaceTitleLeft);
            txtPremTitleRight = mViewGroup.FindViewById<TextView>(Resource.Id.txtPremTitleRight);
            txtFaceTitleRight = mViewGroup.FindViewById<TextView>(Resource.Id.txtFaceTitleRight);

            txtHSFaceLeft2 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceLeft2);
            txtHSPremLeft2 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremLeft2);
            txtHSFaceLeft3 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceLeft3);
            txtHSPremLeft3 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremLeft3);

            chkWPLeft = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkWPLeft);
            chkADLeft = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkADLeft);
            chkDILeft = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkDILeft);
            chkPBLeft = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkPBLeft);
            chkABLeft = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkABLeft);

            spHSInsurerTypeRight = mViewGroup.FindViewById<Spinner>(Resource.Id.spHSInsurerTypeRight);
            txtHSRightProduct = mViewGroup.FindViewById<TextView>(Resource.Id.spHSProductSelected2);
            txtHSRightProduct.Text = CHOOSE_PRODUCT;
            txtHSFaceRight1 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceRight1);
            txtHSPremRight1 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremRight1);

            txtHSFaceRight2 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceRight2);
            txtHSPremRight2 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremRight2);
            txtHSFaceRight3 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSFaceRight3);
            txtHSPremRight3 = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSPremRight3);

            chkWPRight = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkWPRight);
            chkADRight = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkADRight);
            chkDIRight = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkDIRight);
            chkPBRight = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkPBRight);
            chkABRight = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkABRight);

            txtHSLeftDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSLeftDetail);
            txtHSRightDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtHSRightDetail);
            
            txtCreateAppLeft = mViewGroup.FindViewById<TextView>(Resource.Id.textCreateAppLeft);
            txtCreateAppRight = mViewGroup.FindViewById<TextView>(Resource.Id.textCreateAppRight);
        }

        public override void BindSpinners()
        {
            try
            {
                var spinnerArrayAdapter = new CalculatorInsuredListAdapter(Activity, myClient.ListOfInsureds());
                spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spHSInsurerTypeLeft.Adapter = spinnerArrayAdapter;

                spinnerArrayAdapter = new CalculatorInsuredListAdapter(Activity, myClient2.ListOfInsureds());
                spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spHSInsurerTypeRight.Adapter = spinnerArrayAdapter;
            }
            catch (Exception ex)
            {
                Log.Error("renrelio", "Exception : {0}", ex.Message.ToString());
            }

        }

        public override void SetHandles()
        {
            this.spHSInsurerTypeLeft.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            this.spHSInsurerTypeRight.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);

            this.txtHSLeftProduct.Click += ClickListener;
            this.txtHSRightProduct.Click += ClickListener;

            this.txtHSFaceLeft1.Click += ClickListener;
            this.txtHSFaceRight1.Click += ClickListener;
            
            this.txtHSPremLeft1.Click += ClickListener;
            this.txtHSPremRight1.Click += ClickListener;

            this.txtHSLeftDetail.Click += ClickListener;
            this.txtHSRightDetail.Click += ClickListener;
            
            this.txtCreateAppLeft.Click += delegate
            {
                CreateApplication(selectedPlanPolicy1);
            };

            this.txtCreateAppRight.Click += delegate
            {
                CreateApplication(selectedPlanPolicy2);
            };

            this.chkWPLeft.CheckedChange += onCheckedChanged;
            this.chkWPRight.CheckedChange += onCheckedChanged;
            this.chkADLeft.CheckedChange += onCheckedChanged;
            this.chkADRight.CheckedChange += onCheckedChanged;
            this.chkDILeft.CheckedChange += onCheckedChanged;
            this.chkDIRight.CheckedChange += onCheckedChanged;
            this.chkPBLeft.CheckedChange += onCheckedChanged;
            this.chkPBRight.CheckedChange += onCheckedChanged;
            this.chkABLeft.CheckedChange += onCheckedChanged;
            this.chkABRight.CheckedChange += onCheckedChanged;

            // The right side works on a copy of the client, so choices on one side do not change
            // the other. This runs in SetHandles, so BindSpinners needs it first, or the null
            // client is caught and logged.
            myClient = new Client(mInsuredList.Where(P => P.InsuredType == InsuredType.Primary).FirstOrDefault(),
                mInsuredList.Where(P => P.InsuredType == InsuredType.Spouse).FirstOrDefault(),
                mInsuredList.Where(P => P.InsuredType == InsuredType.InsuredList).FirstOrDefault());

            myClient2 = myClient.Copy();
        }

        /// <summary>
        /// Keeps the selected insured in sync with the spinner. The insured is matched by display
        /// text, and the primary is used when nothing matches. When the primary is chosen and a
        /// spouse exists, the primary and spouse are linked to each other once, with nothing added
        /// if the list is already filled.
        /// </summary>
        void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            string toastSelected = spinner.GetItemAtPosition(e.Position).ToString();

            switch (spinner.Id)
            {
                case Resource.Id.spHSInsurerTypeLeft:

                    Person tempIns = myClient.ListOfInsureds().Where(p => p.ToString() == toastSelected).FirstOrDefault();
                    selectedIns1 = tempIns == null ? myClient.Primary : tempIns;

                    if (selectedIns1.InsuredType == InsuredType.Primary && myClient.HasSpouse)
                    {
                        if (selectedIns1.InsuredsList.Count == 0)
                            selectedIns1.InsuredsList.Add(myClient.Spouse);
                        if (myClient.Spouse.InsuredsList.Count == 0)
                            myClient.Spouse.InsuredsList.Add(myClient.Primary);
                    }
                    OnPersonChange(TableSide.Left);
                    break;
                case Resource.Id.spHSInsurerTypeRight:

                    Person tempIns2 = myClient2.ListOfInsureds().Where(p => p.ToString() == toastSelected).FirstOrDefault();
                    selectedIns2 = tempIns2 == null ? myClient2.Primary : tempIns2;

                    if (selectedIns2.InsuredType == InsuredType.Primary && myClient2.HasSpouse)
                    {
                        if (selectedIns2.InsuredsList.Count == 0)
                            selectedIns2.InsuredsList.Add(myClient2.Spouse);
                        if (myClient2.Spouse.InsuredsList.Count == 0)
                            myClient2.Spouse.InsuredsList.Add(myClient2.Primary);
                    }
                    OnPersonChange(TableSide.Right);
                    break;
            }
        }
        
        
        void EditText_OnFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
        }
        
        /// <summary>
        /// After the insured changes on a side that already shows a product, this checks that the
        /// product is still offered to the new person. If it is, the policy is moved to that person
        /// and recalculated. If it is not, the side is reset.
        /// </summary>
        void OnPersonChange(TableSide tableSide)
        {
            if ((tableSide == TableSide.Left && txtHSLeftProduct.Text != CHOOSE_PRODUCT && txtHSLeftProduct.Text != CHOOSE_PLAN)
                || (tableSide == TableSide.Right && txtHSRightProduct.Text != CHOOSE_PRODUCT && txtHSRightProduct.Text != CHOOSE_PLAN))
            {
                Person person = tableSide == TableSide.Left ? selectedIns1 : selectedIns2;
                List<string> planList;

                // Equal product and plan descriptions mean the product had no separate plan level,
                // so the product list is the one to check.
                if (person.ProductDescSelected == person.PlanControlDescSelected)
                    planList = DBTransactions.getAllProductsDesc(person);
                else
                    planList = DBTransactions.getAllPlanControlDesc(person);

                if (planList == null || planList.Count == 0)
                {
                    ResetProduct(tableSide);
                    return;
                }

                string planSelected = planList.Where(P => P.ToUpper() == (tableSide == TableSide.Left ? txtHSLeftProduct.Text.ToUpper() : txtHSRightProduct.Text.ToUpper())).FirstOrDefault();

                if (planSelected == null || String.IsNullOrEmpty(planSelected))
                {
                    ResetProduct(tableSide);
                    return;
                }

                bool hasToRecalculate = false;
                if (tableSide == TableSide.Left)
                {
                    // Assumes a policy exists whenever the product text is set. ResetProduct
                    // clears the text and, on the left, the policy as well.
                    if (selectedPlanPolicy1.MyPerson != person)
                    {
                        selectedPlanPolicy1.MyPerson = person;
                        ManageRiderCheckboxes(selectedPlanPolicy1, TableSide.Left);
                        hasToRecalculate = true;
                    }
                }
                else
                {
                    if (selectedPlanPolicy2.MyPerson != person)
                    {
                        selectedPlanPolicy2.MyPerson = person;
                        ManageRiderCheckboxes(selectedPlanPolicy2, TableSide.Right);
                        hasToRecalculate = true;
                    }
                }
                if (hasToRecalculate) RecalculateValues(tableSide == TableSide.Left ? txtHSFaceLeft1 : txtHSFaceRight1);
            }
        }

        /// <summary>
        /// Returns one side to the "choose product" state, clearing the insured's selections, the
        /// value fields and the riders. Only the left side also drops its policy object.
        /// </summary>
        void ResetProduct(TableSide tableSide)
        {
            if (tableSide == TableSide.Left)
            {
                txtHSLeftProduct.Text = CHOOSE_PRODUCT;
                selectedPlanPolicy1 = null;
                selectedIns1.PlanControlDescSelected = string.Empty;
                selectedIns1.ProductDescSelected = string.Empty;
                txtHSFaceLeft1.Text = txtHSFaceLeft2.Text = txtHSFaceLeft3.Text = string.Empty;
                txtHSPremLeft1.Text = txtHSPremLeft2.Text = txtHSPremLeft3.Text = string.Empty;
                ManageRiderCheckboxes(null, TableSide.Left);
            }
            else
            {
                txtHSRightProduct.Text = CHOOSE_PRODUCT;
                selectedIns2.PlanControlDescSelected = string.Empty;
                selectedIns2.ProductDescSelected = string.Empty;
                txtHSFaceRight1.Text = txtHSFaceRight2.Text = txtHSFaceRight3.Text = string.Empty;
                txtHSPremRight1.Text = txtHSPremRight2.Text = txtHSPremRight3.Text = string.Empty;
                ManageRiderCheckboxes(null, TableSide.Right);
            }
        }
        
        void ClickListener(object sender, EventArgs e)
        {
            var obj = (View) sender;
            switch (obj.Id)
            {
                case Resource.Id.spHSProductSelected1:
                    ManageProductsAndPlans(selectedIns1, this.txtHSLeftProduct, spHSInsurerTypeLeft, CHOOSE_PRODUCT, DBTransactions.getAllProductsDesc(selectedIns1).ToList(), txtHSPremLeft1, txtHSFaceLeft1);
                    break;
                case Resource.Id.spHSProductSelected2:
                    ManageProductsAndPlans(selectedIns2, this.txtHSRightProduct, spHSInsurerTypeRight, CHOOSE_PRODUCT, DBTransactions.getAllProductsDesc(selectedIns2).ToList(), txtHSPremRight1, txtHSFaceRight1);
                    break;
                case Resource.Id.txtHSFaceLeft1:
                    if (selectedIns1.PlanControlDescSelected.Length <= 0 || selectedIns1.GetPlan.MinFaceValue <= 0 || selectedIns1.GetPlan.MaxFaceValue <= 0) break;
                    CreateFaceValueDialog(selectedIns1,
                        "Choose Face Value",
                        txtHSFaceLeft1,
                        selectedIns1.GetPlan.MinFaceValue,
                        selectedIns1.GetPlan.MaxFaceValue,
                        0);
                    break;
                case Resource.Id.txtHSPremLeft1:
                    if (selectedIns1.PlanControlDescSelected.Length <= 0) break;
                    if (selectedPlanPolicy1 != null)
                        CreatePremiumDialog(selectedIns1,
                            "Choose Premium",
                            txtHSPremLeft1,
                            selectedPlanPolicy1.MyPerson.Premium(selectedPlanPolicy1.MinFace),
                            selectedPlanPolicy1.MyPerson.Premium(selectedPlanPolicy1.MaxFace),
                            10,
                            0);
                    else if (selectedIns1.GetPlan.MinFaceValue > 0 && selectedIns1.GetPlan.MaxFaceValue > 0)
                    {
                        decimal minPrem = selectedIns1.Premium(selectedIns1.GetPlan.MinFaceValue);
                        decimal maxPrem = selectedIns1.Premium(selectedIns1.GetPlan.MaxFaceValue);
                        CreatePremiumDialog(selectedIns1, "Choose Premium", txtHSPremLeft1, minPrem, maxPrem, 10, 0);
                    }
                    break;
                case Resource.Id.txtHSFaceRight1:
                    if (selectedIns2.PlanControlDescSelected.Length <= 0 || selectedIns2.GetPlan.MinFaceValue <= 0 || selectedIns2.GetPlan.MaxFaceValue <= 0) break;
                    CreateFaceValueDialog(selectedIns2,
                        "Choose Face Value",
                        txtHSFaceRight1,
                        selectedIns2.GetPlan.MinFaceValue,
                        selectedIns2.GetPlan.MaxFaceValue,
                        0);
                    break;
                case Resource.Id.txtHSPremRight1:
                    if (selectedIns2.PlanControlDescSelected.Length <= 0) break;
                    if (selectedPlanPolicy2 != null)
                        CreatePremiumDialog(selectedIns2,
                            "Choose Premium",
                            txtHSPremRight1,
                            selectedPlanPolicy2.MyPerson.Premium(selectedPlanPolicy2.MinFace),
                            selectedPlanPolicy2.MyPerson.Premium(selectedPlanPolicy2.MaxFace),
                            10,
                            0);
                    else if (selectedIns2.GetPlan.MinFaceValue > 0 && selectedIns2.GetPlan.MaxFaceValue > 0)
                    {
                        decimal minPrem = selectedIns2.Premium(selectedIns2.GetPlan.MinFaceValue);
                        decimal maxPrem = selectedIns2.Premium(selectedIns2.GetPlan.MaxFaceValue);
                        CreatePremiumDialog(selectedIns2, "Choose Premium", txtHSPremRight1, minPrem, maxPrem, 10, 0);
                    }
                    break;
                case Resource.Id.txtHSLeftDetail:
                    showDetail(TableSide.Left);
                    break;
                case Resource.Id.txtHSRightDetail:
                    showDetail(TableSide.Right);
                    break;
            }
        }

        /// <summary>
        /// Each rider checkbox updates the policy on its own side and reprices it. DI and PB first
        /// ask for a variant. Their unchecked state resets the label to "DI" or "PB", because
        /// ManageRiderCheckboxes reads the variant from the label's last character.
        /// </summary>
        public void onCheckedChanged(Object sender, EventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
            bool isChecked = checkbox.Checked;

            switch (checkbox.Id)
            {
                case Resource.Id.chkADLeft:
                    selectedPlanPolicy1.AccDeathRider = isChecked;
                    RecalculateValues(txtHSFaceLeft1);
                    break;
                case Resource.Id.chkWPLeft:
                    selectedPlanPolicy1.WaiverPremium = isChecked;
                    RecalculateValues(txtHSFaceLeft1);
                    break;
                case Resource.Id.chkDILeft:
                    if (isChecked)
                        CreateDIDialog(TableSide.Left);
                    else
                    {
                        selectedPlanPolicy1.DisabilityIncome = false;
                        selectedPlanPolicy1.DisabilityIncomePlan = 0;
                        chkDILeft.Text = "DI";
                        RecalculateValues(txtHSFaceLeft1);
                    }
                    break;
                case Resource.Id.chkPBLeft:
                    if (isChecked)
                        CreatePayorBenefitDialog(TableSide.Left);
                    else
                    {
                        selectedPlanPolicy1.DeathOnly = false;
                        selectedPlanPolicy1.HasPayorBenefit = false;
                        chkPBLeft.Text = "PB";
                        RecalculateValues(txtHSFaceLeft1);
                    }
                    break;
                // With AB unchecked, Plan1 is set instead of turning the rider off.
                case Resource.Id.chkABLeft:
                    if (isChecked)
                        selectedPlanPolicy1.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                    else
                        selectedPlanPolicy1.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan1;
                    RecalculateValues(txtHSFaceLeft1);
                    break;
                case Resource.Id.chkADRight:
                    selectedPlanPolicy2.AccDeathRider = isChecked;
                    RecalculateValues(txtHSFaceRight1);
                    break;
                case Resource.Id.chkWPRight:
                    selectedPlanPolicy2.WaiverPremium = isChecked;
                    RecalculateValues(txtHSFaceRight1);
                    break;
                case Resource.Id.chkDIRight:
                    if (isChecked)
                        CreateDIDialog(TableSide.Right);
                    else
                    {
                        selectedPlanPolicy2.DisabilityIncome = false;
                        selectedPlanPolicy2.DisabilityIncomePlan = 0;
                        chkDIRight.Text = "DI";
                        RecalculateValues(txtHSFaceRight1);
                    }
                    break;
                case Resource.Id.chkPBRight:
                    if (isChecked)
                        CreatePayorBenefitDialog(TableSide.Right);
                    else
                    {
                        selectedPlanPolicy2.DeathOnly = false;
                        selectedPlanPolicy2.HasPayorBenefit = false;
                        chkPBRight.Text = "PB";
                        RecalculateValues(txtHSFaceRight1);
                    }
                    break;
                case Resource.Id.chkABRight:
                    if (isChecked)
                        selectedPlanPolicy2.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                    else
                        selectedPlanPolicy2.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan1;
                    RecalculateValues(txtHSFaceRight1);
                    break;
            }
        }

        /// <summary>
        /// Shows the product list, and then the plan list if the product has plans. The title tells
        /// which step the click belongs to. If a product has no plans, it is used as the plan
        /// directly, so the product and plan descriptions match, as OnPersonChange expects.
        /// </summary>
        void ManageProductsAndPlans(Person insured, TextView txtProduct, Spinner spinner, string title, IList<string> items, TextView txtPrem, TextView txtFaceVal)
        {
            AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
            dialogConfirmation.SetTitle(title);
            dialogConfirmation.SetCancelable(false);
            dialogConfirmation.SetItems(items.ToArray(), (sender, args) =>
            {
                if (title.Equals(CHOOSE_PRODUCT))
                {
                    if (txtProduct.Id == txtHSLeftProduct.Id)
                    {
                        // Selections are stored in upper case, and the product text view shows
                        // them in upper case. OnPersonChange compares without regard to case.
                        myClient.SetProductDescSelected(items[args.Which].ToUpper());
                        ProductDescSelectedLeft = items[args.Which].ToUpper();
                    }
                    else
                    {
                        myClient2.SetProductDescSelected(items[args.Which].ToUpper());
                        ProductDescSelectedRight = items[args.Which].ToUpper();
                    }

                    txtFaceVal.Enabled = true;
                    txtPrem.Enabled = true;

                    List<String> listOfPlans = DBTransactions.getAllPlanControlDesc(insured);
                    if (listOfPlans.Count > 0)
                    {
                        ManageProductsAndPlans(insured, txtProduct, spinner, CHOOSE_PLAN, listOfPlans.ToArray(), txtPrem, txtFaceVal);
                    }
                    else
                    {
                        txtProduct.Text = items[args.Which].ToUpper();

                        if (txtFaceVal.Id == txtHSFaceLeft1.Id)
                        {
                            myClient.SetPlanControlDescSelected(items[args.Which].ToUpper());
                            ManageSelectedPlanChanged(insured);
                            // ManageSelectedPlanChanged leaves the policy null when the insured
                            // has no plan, and this line then throws.
                            if (!selectedPlanPolicy1.SupportsFaceMenu)
                                txtFaceVal.Text = selectedPlanPolicy1.FaceValue.ToString("N0");
                        }
                        else
                        {
                            myClient2.SetPlanControlDescSelected(items[args.Which].ToUpper());
                            ManageSelectedPlanChanged(insured);
                            if (!selectedPlanPolicy2.SupportsFaceMenu)
                                txtFaceVal.Text = selectedPlanPolicy2.FaceValue.ToString("N0");
                        }

                        ((CalculatorInsuredListAdapter)spinner.Adapter).NotifyDataSetChanged();

                        RecalculateValues(txtFaceVal);
                    }
                }
                else if (title.Equals(CHOOSE_PLAN))
                {
                    txtProduct.Text = items[args.Which].ToUpper();
                    if (txtFaceVal.Id == txtHSFaceLeft1.Id)
                    {
                        myClient.SetPlanControlDescSelected(items[args.Which].ToUpper());
                        ManageSelectedPlanChanged(insured);
                        if (!selectedPlanPolicy1.SupportsFaceMenu)
                            txtFaceVal.Text = selectedPlanPolicy1.FaceValue.ToString("N0");
                    }
                    else
                    {
                        myClient2.SetPlanControlDescSelected(items[args.Which].ToUpper());
                        ManageSelectedPlanChanged(insured);
                        if (!selectedPlanPolicy2.SupportsFaceMenu)
                            txtFaceVal.Text = selectedPlanPolicy2.FaceValue.ToString("N0");
                    }

                    // Funeral plans have a fixed face value and premium, so both fields are
                    // locked. They are enabled again the next time a product is picked.
                    if (insured.PlanControlDescSelected.ToUpper().StartsWith("FUN"))
                    {
                        txtFaceVal.Enabled = false;
                        txtPrem.Enabled = false;
                    }

                    ((CalculatorInsuredListAdapter)spinner.Adapter).NotifyDataSetChanged();
                    RecalculateValues(txtFaceVal);
                }
            });
            //starts the dialog
            dialogConfirmation.Create().Show();
        }

        /// <summary>
        /// Typing in a face field clears the matching premium field, and typing in a premium field
        /// clears the face field, so only one of them drives the calculation. Enter triggers the
        /// recalculation. Handled is then reset to false, so the key always continues to the view.
        /// </summary>
        public void OnKey(Object sender, View.KeyEventArgs keyEventArgs)
        {
            try
            {
                View view = (View)sender;
                
                switch (view.Id)
                {
                    case Resource.Id.txtHSFaceLeft1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSPremLeft1);
                        break;
                    case Resource.Id.txtHSFaceRight1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSPremRight1);
                        break;
                    case Resource.Id.txtHSPremLeft1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSFaceLeft1);
                        break;
                    case Resource.Id.txtHSPremRight1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSFaceRight1);
                        break;
                }

                if (keyEventArgs.Event.Action == KeyEventActions.Down &&
                    keyEventArgs.KeyCode == Keycode.Enter)
                {
                    keyEventArgs.Handled = RecalculateValues(view);
                }

                keyEventArgs.Handled = false;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Verbose(TAG, ex.ToString());
                System.Console.WriteLine(TAG + ex.ToString());
                keyEventArgs.Handled = false;
            }
        }

        /// <summary>
        /// Routes a recalculation by which input was set, and only when that field is not empty. It
        /// returns true when something was recalculated. The premium branches hide the keyboard
        /// using the face field's window token.
        /// </summary>
        bool RecalculateValues(View view)
        {
            InputMethodManager inputManager = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
            switch (view.Id)
            {
                case Resource.Id.txtHSFaceLeft1:
                    if (txtHSFaceLeft1.Text.Length > 0)
                    {
                        RecalculateValuesBasedOnFace(TableSide.Left);
                        inputManager.HideSoftInputFromWindow(txtHSFaceLeft1.WindowToken, HideSoftInputFlags.None);
                        return true;
                    }
                    break;
                case Resource.Id.txtHSPremLeft1:
                    if (txtHSPremLeft1.Text.Length > 0)
                    {
                        RecalculateValuesBasedOnPremium(TableSide.Left);
                        inputManager.HideSoftInputFromWindow(txtHSFaceLeft1.WindowToken, HideSoftInputFlags.None);
                        return true;
                    }
                    break;
                case Resource.Id.txtHSFaceRight1:
                    if (txtHSFaceRight1.Text.Length > 0)
                    {
                        RecalculateValuesBasedOnFace(TableSide.Right);
                        inputManager.HideSoftInputFromWindow(txtHSFaceRight1.WindowToken, HideSoftInputFlags.None);
                        return true;
                    }
                    break;
                case Resource.Id.txtHSPremRight1:
                    if (txtHSPremRight1.Text.Length > 0)
                    {
                        RecalculateValuesBasedOnPremium(TableSide.Right);
                        inputManager.HideSoftInputFromWindow(txtHSFaceRight1.WindowToken, HideSoftInputFlags.None);
                        return true;
                    }
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// The premium text is parsed with the current culture, and a parse failure throws to the
        /// caller. The face value comes from the policy, and the rounded alternatives are refreshed
        /// after it.
        /// </summary>
        void RecalculateValuesBasedOnPremium(TableSide tableSide)
        {
            decimal premiumSelected = decimal.Parse(tableSide == TableSide.Left ? txtHSPremLeft1.Text : txtHSPremRight1.Text);
            
            QuickQuotePolicy policy = tableSide == TableSide.Left ? selectedPlanPolicy1 : selectedPlanPolicy2;
            TextView txtPremium = tableSide == TableSide.Left ? txtHSPremLeft1 : txtHSPremRight1;

            decimal newFaceValue = policy.CalcFace(premiumSelected);

            if (tableSide == TableSide.Left)
                txtHSFaceLeft1.Text = newFaceValue.ToString("N0");
            else
                txtHSFaceRight1.Text = newFaceValue.ToString("N0");

            UpdateRoundValues(policy, tableSide);
        }

        void RecalculateValuesBasedOnFace(TableSide tableSide)
        {
            QuickQuotePolicy policy = tableSide == TableSide.Left ? selectedPlanPolicy1 : selectedPlanPolicy2;
            TextView txtFaceValue = tableSide == TableSide.Left ? txtHSFaceLeft1 : txtHSFaceRight1;
            // Menu-based plans take the face text as a menu key instead of a number, so it is not
            // range-checked.
            if (policy.SupportsFaceMenu)
            {
                policy.FaceMenuChange(txtFaceValue.Text);
                decimal calculatedVal = policy.CalcRate();
                if (tableSide == TableSide.Left)
                    txtHSPremLeft1.Text = calculatedVal.ToString("N2");
                else
                    txtHSPremRight1.Text = calculatedVal.ToString("N2");
            }
            else
            {
                decimal faceValue = decimal.Parse(tableSide == TableSide.Left ? txtHSFaceLeft1.Text : txtHSFaceRight1.Text);

                if (!VerifyFaceValueRange(faceValue, policy.MinFace, policy.MaxFace))
                {
                    Toast.MakeText(Activity, "Selected Face Value is not allowed for the selected plan and insured. Face Value was set to a valid value for the plan.", ToastLength.Long).Show();
                    // An out-of-range face value is clamped to the nearer limit.
                    // VerifyFaceValueRange has already shown its own toast, so the user sees two
                    // messages.
                    faceValue = faceValue < policy.MinFace ? policy.MinFace : policy.MaxFace;
                    txtFaceValue.Text = faceValue.ToString("N0");
                }

                policy.FaceValue = faceValue;
                decimal calculatedVal = policy.CalcRate();
                if (tableSide == TableSide.Left)
                    txtHSPremLeft1.Text = calculatedVal.ToString("N2");
                else
                    txtHSPremRight1.Text = calculatedVal.ToString("N2");
            }

            UpdateRoundValues(policy, tableSide);
        }

        /// <summary>
        /// Fills the 1- and 5-rounded alternatives, and a zero is shown as blank. If the plan has
        /// no rounding, the rows and titles are hidden. Nothing here makes them visible again when
        /// a later plan does support rounding.
        /// </summary>
        void UpdateRoundValues(QuickQuotePolicy policy, TableSide tableSide)
        {
            if (tableSide == TableSide.Left)
            {
                if (policy.SupportsRound)
                {
                    txtHSFaceLeft2.Text = policy.Round1Face == 0 ? string.Empty : policy.Round1Face.ToString("N0");
                    txtHSPremLeft2.Text = policy.Round1Premium == 0 ? string.Empty : policy.Round1Premium.ToString("N0");
                    txtHSFaceLeft3.Text = policy.Round5Face == 0 ? string.Empty : policy.Round5Face.ToString("N0");
                    txtHSPremLeft3.Text = policy.Round5Premium == 0 ? string.Empty : policy.Round5Premium.ToString("N0");
                }
                else
                {
                    txtPremTitleLeft.Visibility = txtFaceTitleLeft.Visibility = txtHSFaceLeft2.Visibility = txtHSPremLeft2.Visibility = txtHSFaceLeft3.Visibility = txtHSPremLeft3.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                if (policy.SupportsRound)
                {
                    txtHSFaceRight2.Text = policy.Round1Face == 0 ? string.Empty : policy.Round1Face.ToString("N0");
                    txtHSPremRight2.Text = policy.Round1Premium == 0 ? string.Empty : policy.Round1Premium.ToString("N0");
                    txtHSFaceRight3.Text = policy.Round5Face == 0 ? string.Empty : policy.Round5Face.ToString("N0");
                    txtHSPremRight3.Text = policy.Round5Premium == 0 ? string.Empty : policy.Round5Premium.ToString("N0");
                }
                else
                {
                    txtPremTitleRight.Visibility = txtFaceTitleRight.Visibility = txtHSFaceRight2.Visibility = txtHSPremRight2.Visibility = txtHSFaceRight3.Visibility = txtHSPremRight3.Visibility = ViewStates.Invisible;
                }
            }
        }
        
        bool VerifyFaceValueRange(decimal input, decimal min, decimal max)
        {
            if (input < min || input > max)
            {
                Toast.MakeText(Activity, "The face value muts be between " + min.ToString("N0") + " and " + max.ToString("N0"), ToastLength.Long).Show();
                return false;
            }
            return true;
        }

        void ShowWaitDialog()
        {
            dialog = null;
            dialog = new ProgressDialog(Activity, Resource.Style.ProgressDialogCustom);
            dialog.SetTitle("Loading");
            dialog.SetMessage("Please wait...");
            dialog.Indeterminate = true;
            dialog.Show();
        }

        void DismissWaitDialog()
        {
            dialog.Dismiss();
        }

        /// <summary>
        /// Picks a face value by drilling down. Level 0 shows coarse steps across the plan range.
        /// Level 1 shows finer steps between the chosen entry and the next one, and repeats until
        /// the gap is under 1,000. Level 2 is used when the coarse pick was the plan maximum, and
        /// commits the value at once. Plans that have a face menu skip all of this and show their
        /// fixed list.
        /// </summary>
        void CreateFaceValueDialog(Person insured, string title, TextView txtFaceValue, decimal minFaceValue, decimal maxFaceValue, int recurCount)
        {
            List<string> items = new List<string>();
            // The side is chosen by comparing the text view with the left face field. Any other
            // view is treated as the right side.
            QuickQuotePolicy policy = txtFaceValue.Id == txtHSFaceLeft1.Id ? selectedPlanPolicy1 : selectedPlanPolicy2;
            
            if (policy.SupportsFaceMenu)
            {
                items.AddRange(policy.FaceMenuItems);

                AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
                dialogConfirmation.SetTitle(title);
                dialogConfirmation.SetCancelable(false);
                dialogConfirmation.SetItems(items.ToArray(), (sender, args) =>
                {
                    Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog policy SupportsFaceValue");
                    txtFaceValue.Text = items[args.Which].ToString();
                    RecalculateValues(txtFaceValue);
                });
                //starts the dialog
                dialogConfirmation.Create().Show();
            }
            else
            {
                decimal newMin;
                decimal newMax;

                Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog recurCount = {0}", recurCount);
                switch (recurCount)
                {
                    case 0:
                        items = GetFaceValueItems(policy.MinFace, policy.MaxFace, policy.MinFace, policy.MaxFace, recurCount);
                        break;
                    case 1:
                    case 2:
                        items = GetFaceValueItems(minFaceValue, maxFaceValue, policy.MinFace, policy.MaxFace, 1);
                        break;
                }


                AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
                dialogConfirmation.SetTitle(title);
                dialogConfirmation.SetCancelable(false);
                dialogConfirmation.SetItems(items.ToArray(), (sender, args) =>
                {
                    decimal maxFace = policy.MaxFace;
                    decimal minFace = policy.MinFace;

                    // The items are "N0" strings with group separators, such as 10,000.
                    // decimal.Parse accepts these under the current culture.
                    newMin = decimal.Parse(items[args.Which]);

                    // The last entry has no next entry to use as an upper bound, so one is derived
                    // from its digits. If the thousands digit is 0, for example 50,000, the bound
                    // is 60,000. Otherwise, if the hundreds digit is 0, for example 51,000, the
                    // bound is 52,000. Otherwise the bound is the entry itself.
                    if (args.Which == items.Count - 1)
                    {
                        var a = (int)Math.Abs(newMin / 100 % 10);
                        if ((int)Math.Abs(newMin / 1000 % 10) == 0)
                            newMax = newMin + 10000;
                        else if (a == 0)
                            newMax = newMin + 1000;
                        else newMax = newMin;
                    }
                    else newMax = decimal.Parse(items[args.Which + 1]);

                    switch (recurCount)
                    {
                        case 0:
                            // At level 0 the chosen band is clamped to the plan limits before
                            // drilling down.
                            if (newMin < minFace) newMin = minFace;
                            Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog SetItems recurCount = {0}; newMin = {1};  maxFaceValue = {2}", recurCount, newMin, maxFaceValue);
                            if (newMax > maxFace) newMax = maxFace;
                            Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog SetItems recurCount = {0}; newMax = {1};  maxFaceValue = {2}", recurCount, newMax, maxFace);
                            // Choosing the plan maximum itself leads to the single-value level 2
                            // menu instead of another split.
                            if (decimal.Parse(items[args.Which].ToString()) == maxFace)
                                CreateFaceValueDialog(insured, title, txtFaceValue, newMin, newMax, 2);
                            else
                                CreateFaceValueDialog(insured, title, txtFaceValue, newMin, newMax, 1);
                            break;
                        case 1:
                            Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog SetItems recurCount = {0}; newMin = {1}; newMax = {2}; maxFaceValue = {3}", recurCount, newMin, newMax, maxFace);
                            // Drilling stops once the chosen step is below 1,000. The picked entry
                            // then becomes the face value, and the premium is recalculated from
                            // it.
                            if (newMax - newMin < 1000)
                            {
                                Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog SetItems updating faceValueSelected recurCount = {0}; newMin = {1}; newMax = {2};  maxFaceValue = {3}", recurCount, newMin, newMax, maxFace);
                                string value = string.Format("{0:N}", items[args.Which].ToString());
                                txtFaceValue.Text = value;
                                insured.FaceValueSelected = decimal.Parse(value);
                                RecalculateValues(txtFaceValue);
                            }
                            else CreateFaceValueDialog(insured, title, txtFaceValue, newMin, newMax, 1);
                            break;
                        case 2:
                            Android.Util.Log.Info("renrelio", "inside CreateFaceValueDialog SetItems updating faceValueSelected recurCount = {0}; newMin = {1}; newMax = {2};  maxFaceValue = {3}", recurCount, newMin, newMax, maxFace);
                            string val = string.Format("{0:N}", items[args.Which].ToString());
                            txtFaceValue.Text = val;
                            insured.FaceValueSelected = decimal.Parse(val);
                            RecalculateValues(txtFaceValue);
                            break;
                    }
                });
                //starts the dialog
                dialogConfirmation.Create().Show();
            }
        }

        /// <summary>
        /// Builds the face-value menu. On the first call (callCounter 0) the step size depends on
        /// the plan maximum: at most 10,000 gives 1,000 steps, below 100,000 gives 10,000 steps,
        /// and anything larger gives 100,000 steps starting from 0. On later calls it splits the
        /// range between bottom and top into the largest of 10,000, 1,000 or 100 that still fits.
        /// </summary>
        private List<string> GetFaceValueItems(decimal bottom, decimal top, decimal minFaceValue, decimal maxFaceValue, int callCounter)
        {
            var ret = new List<string>();
            decimal increment = 0;

            if (callCounter == 0)
            {
                if (maxFaceValue <= 10000)
                {
                    // The minimum is rounded down to a whole thousand, so a minimum of 2,500
                    // starts the list at 2,000. A zero start is skipped inside the loop.
                    increment = (minFaceValue % 1000) != 0 ? minFaceValue - minFaceValue % 1000 : minFaceValue;

                    for (decimal temp = increment; temp <= maxFaceValue; temp += 1000)
                    {
                        if (temp != 0)
                            ret.Add(temp.ToString("N0"));
                    }
                }
                else if (maxFaceValue > 10000 && maxFaceValue < 100000)
                {
                    if (minFaceValue >= 10000)
                        increment = (minFaceValue % 10000) != 0 ? minFaceValue - minFaceValue % 10000 : minFaceValue;
                    else increment = (minFaceValue % 1000) != 0 ? minFaceValue - minFaceValue % 1000 : minFaceValue;

                    // For a minimum of 5,000 and a maximum of 50,000, the list becomes 5,000,
                    // 10,000, 20,000 and so on up to 50,000. The loop below always counts from 0,
                    // so this entry is the only one under 10,000.
                    if (minFaceValue < 10000)
                        ret.Add((increment).ToString("N0"));

                    for (decimal temp = 0; temp <= maxFaceValue; temp += 10000)
                    {
                        if (temp > 0)
                            ret.Add(temp.ToString("N0"));
                    }
                }
                else
                {
                    for (decimal temp = 0; temp <= maxFaceValue; temp += 100000)
                    {
                        ret.Add(temp.ToString("N0"));
                    }
                }
            }
            else
            {
                int divider = 0;
                if (top > maxFaceValue) top = maxFaceValue;

                // Convert.ToInt32 throws if the span exceeds the int range. The span picks the
                // step: 40,000 gives 10,000 steps, 5,000 gives 1,000 steps, and 500 gives 100
                // steps.
                var temp1 = Convert.ToInt32(top - bottom);
                if (temp1 > 10000)
                    divider = 10000;
                else if (temp1 > 1000) divider = 1000;
                else if (temp1 > 100) divider = 100;
                else divider = 0;

                // The top is moved down one step, so the entry that equals the next bound of the
                // parent menu is not repeated. For example, 10,000 to 20,000 lists 10,000 through
                // 19,000.
                if (top <= maxFaceValue) top -= divider;
                // When the span is 100 or less, divider is 0, and the modulo here throws
                // DivideByZeroException.
                if (bottom <= minFaceValue) bottom = (minFaceValue % divider) != 0 ? minFaceValue - minFaceValue % divider : minFaceValue;
                if (bottom == top && top == maxFaceValue)
                    ret.Add((top).ToString("N0"));
                else
                {
                    // When the range has collapsed to one value below the plan maximum, it is
                    // widened up to the maximum so the menu is never empty.
                    if (bottom == top && top < maxFaceValue) top = maxFaceValue;

                    // With divider 0 this loop never advances when bottom is at most top.
                    for (decimal temp = bottom; temp <= top; temp += divider)
                    {
                        ret.Add((temp).ToString("N0"));
                    }
                }
            }


            return ret;
        }

        /// <summary>
        /// Picks a premium in two levels. Level 0 lists the policy minimum premium and then every
        /// multiple of the increment above it, up to the policy maximum. Level 1 lists unit steps
        /// inside the chosen band. The minPremium and maxPremium arguments are only used at level
        /// 1, because level 0 reads the bounds from the policy. Plans without a premium menu show
        /// nothing.
        /// </summary>
        void CreatePremiumDialog(Person insured, string title, TextView txtPremium, decimal minPremium, decimal maxPremium, decimal increment, int recurCount)
        {
            List<string> items = new List<string>();

            QuickQuotePolicy policy = txtPremium.Id == txtHSPremLeft1.Id ? selectedPlanPolicy1 : selectedPlanPolicy2;
            
            if (policy.SupportsPremiumMenu)
            {
                decimal newMinPrem;
                decimal newMaxPrem;

                decimal boundMinPrem;
                decimal boundMaxPrem;

                boundMinPrem = policy.MinPremium;
                boundMaxPrem = policy.MaxPremium;
                bool bIsFirst = false;
                
                switch (recurCount)
                {
                    case 0:
                        bIsFirst = true;

                        for (decimal temp = 0; temp <= boundMaxPrem; temp += increment)
                        {
                            if (bIsFirst)
                            {
                                items.Add(boundMinPrem.ToString("N2"));
                                bIsFirst = false;
                            }
                            else
                            {
                                if (temp > boundMinPrem)
                                    items.Add(temp.ToString("N2"));
                            }
                        }
                        break;
                    case 1:
                        bIsFirst = true;
                        for (decimal temp = minPremium; temp <= maxPremium; temp += increment)
                        {
                            if (bIsFirst)
                            {
                                items.Add(minPremium.ToString("N2"));
                                // If the band start has a fraction of .5 or more, the next whole
                                // amount is also offered. For example, 12.60 is followed by 13.00.
                                if (((minPremium % 1) - Math.Truncate(minPremium % 1)) >= 0.5M)
                                    items.Add(Math.Ceiling(minPremium).ToString("N2"));
                                
                                bIsFirst = false;
                            }
                            else
                            {
                                // Convert.ToInt32 rounds to even. Past the policy maximum, the
                                // list ends with that maximum itself.
                                if (temp < boundMaxPrem)
                                    items.Add(Convert.ToInt32(temp).ToString("N2"));
                                else
                                {
                                    items.Add(boundMaxPrem.ToString("N2"));
                                    break;
                                }
                            }
                        }
                        break;
                }

                AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
                dialogConfirmation.SetTitle(title);
                dialogConfirmation.SetCancelable(false);
                dialogConfirmation.SetItems(items.ToArray(), (sender, args) =>
                {
                    switch (recurCount)
                    {
                        case 0:
                            newMinPrem = decimal.Parse(items[args.Which]);
                            // Picking the exact minimum, which may be off-grid such as 12.60,
                            // makes the band end at the next multiple of 10 above it, here 20. Any
                            // other pick gives a band of the pick plus 9, so 30 leads to 30
                            // through 39.
                            if (newMinPrem.Equals(boundMinPrem))
                            {
                                int temp = 10;
                                while (newMinPrem >= temp)
                                    temp = temp + 10;
                                newMaxPrem = (decimal)temp;
                            }
                            else newMaxPrem = newMinPrem + 9;

                            CreatePremiumDialog(insured, title, txtPremium, newMinPrem, newMaxPrem, 1, 1);
                            break;
                        case 1:
                            string value = string.Format("{0:N}", items[args.Which].ToString());
                            txtPremium.Text = value;
                            RecalculateValues(txtPremium);
                            break;
                    }
                });
                //starts the dialog
                dialogConfirmation.Create().Show();
            }

        }

        /// <summary>
        /// PB-1 means death and disability, and PB-2 means death only. The digit at the end of the
        /// label is read back in ManageRiderCheckboxes.
        /// </summary>
        void CreatePayorBenefitDialog(TableSide tableSide)
        {
            AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
            dialogConfirmation.SetCancelable(false);
            dialogConfirmation.SetItems(PayorBenefitOptions,
                (sender, args) =>
                {
                    QuickQuotePolicy policy = tableSide == TableSide.Left ? selectedPlanPolicy1 : selectedPlanPolicy2;
                    CheckBox chkPB = tableSide == TableSide.Left ? chkPBLeft : chkPBRight;

                    if (PayorBenefitOptions[args.Which] == PAYOR_BENEFIT_DD)
                    {
                        policy.DeathOnly = false;
                        chkPB.Text = "PB-1";
                    }
                    else
                    {
                        policy.DeathOnly = true;
                        chkPB.Text = "PB-2";
                    }
                    policy.HasPayorBenefit = true;
                    RecalculateValues(tableSide == TableSide.Left ? txtHSFaceLeft1 : txtHSFaceRight1);
                });
            //starts the dialog
            dialogConfirmation.Create().Show();
        }

        /// <summary>
        /// Plan III is offered only for male insureds. The choice is looked up by index in
        /// DIOptions, which only lines up because the shortened list drops the last entry.
        /// </summary>
        void CreateDIDialog(TableSide tableSide)
        {
            Person.Genders gender = (tableSide == TableSide.Left ? selectedPlanPolicy1.MyPerson.Gender : selectedPlanPolicy2.MyPerson.Gender);

            AlertDialog.Builder dialogConfirmation = new AlertDialog.Builder(Activity);
            dialogConfirmation.SetCancelable(false);
            dialogConfirmation.SetItems(GetDIAvailableOptions(gender),
                (sender, args) =>
                {
                    string chkBox = "DI";
                    int chkNumber = 0;
                    switch (DIOptions[args.Which])
                    {
                        case DISABILITY_1:
                            chkBox += "-1";
                            chkNumber = 1;
                            break;
                        case DISABILITY_2:
                            chkBox += "-2";
                            chkNumber = 2;
                            break;
                        case DISABILITY_3:
                            chkBox += "-3";
                            chkNumber = 3;
                            break;
                    }

                    if (tableSide == TableSide.Left)
                    {
                        chkDILeft.Text = chkBox;
                        selectedPlanPolicy1.DisabilityIncome = true;
                        selectedPlanPolicy1.DisabilityIncomePlan = chkNumber;
                    }
                    else
                    {
                        chkDIRight.Text = chkBox;
                        selectedPlanPolicy2.DisabilityIncome = true;
                        selectedPlanPolicy2.DisabilityIncomePlan = chkNumber;
                    }
                    RecalculateValues(tableSide == TableSide.Left ? txtHSFaceLeft1 : txtHSFaceRight1);
                });
            //starts the dialog
            dialogConfirmation.Create().Show();
        }

        /// <summary>
        /// Only male insureds are offered Plan III.
        /// </summary>
        string[] GetDIAvailableOptions(Person.Genders gender)
        {
            if (gender == Person.Genders.Male)
                return DIOptions;
            else
                return DIOptions.Where(O => O != DISABILITY_3).ToArray();
        }

        void CreateApplication(QuickQuotePolicy selectedPolicy)
        {
            if (selectedPolicy == null)
                return;

            FormCreationActivity.With(Activity)
                .ForPolicy(selectedPolicy)
                .WithName(GetFormName(selectedPolicy.GetFormNumber()))
                .Show();
        }

        /// <summary>
        /// The form's display name is read from the form content provider. It is empty when no row
        /// matches.
        /// </summary>
        string GetFormName(string formNumber)
        {
            ContentProviderQueryDTO queryBuilder = new QueryBuilder().queryForFormName(formNumber);
            ICursor cursor = Activity.ContentResolver.Query(queryBuilder.ContentUri, queryBuilder.QueryParameters, queryBuilder.WhereClause, queryBuilder.WhereArgs, queryBuilder.OrderByClause);

            string formName = "";
            if (cursor.MoveToNext())
            {
                formName = cursor.GetString(cursor.GetColumnIndex("name"));
            }
            cursor.Close();

            return formName;
        }
          
        /// <summary>
        /// Shows the plan details in a scrolling dialog that is 85% of the screen width. It does
        /// nothing when the side has no policy.
        /// </summary>
        void showDetail(TableSide tableSide)
        {
            try
            {
                int back = (int)Color.White;

                LinearLayout lloTable = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.details, null).FindViewById<LinearLayout>(Resource.Id.lloTable);
                
                TextView txtDials = lloTable.FindViewById<TextView>(Resource.Id.txtDialCoverage);
                if (tableSide == TableSide.Left)
                {
                    if (selectedPlanPolicy1 == null) return;

                    txtDials.Text = selectedPlanPolicy1.Details();
                }
                else
                {
                    if (selectedPlanPolicy2 == null) return;
                    txtDials.Text = selectedPlanPolicy2.Details();
                }

                int width = (int)(0.85 * Resources.DisplayMetrics.WidthPixels);
                txtDials.LayoutParameters = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent);

                txtDials.SetScroller(new Scroller(Android.App.Application.Context));
                txtDials.VerticalScrollBarEnabled = true;
                txtDials.MovementMethod = new ScrollingMovementMethod();

                AlertDialog.Builder dialogConfirm = new AlertDialog.Builder(Activity);
                dialogConfirm.SetView(lloTable);
                dialogConfirm.Create().Show();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(TAG + " " + ex.Message.ToString());
            }
        }

        private TableRow createTableRow(string desc, string value)
        {
            float txtSize = 20;
            int paddingLeft = 35;
            int paddingRigth = 35;

            var tableRow = new TableRow(Activity);
            tableRow.SetPadding(paddingLeft, 0, paddingRigth, 0);
            var description = new TextView(Activity);
            var valueText = new TextView(Activity);
            valueText.SetPadding(paddingLeft, 0, 0, 0);

            description.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
            description.Text = desc;

            valueText.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
            valueText.Text = value;

            tableRow.AddView(description, 0);
            tableRow.AddView(valueText, 1);

            return tableRow;
        }

        /// <summary>
        /// Builds the policy object for the insured's selected plan from its control code. Codes
        /// are matched in upper case by exact name or by prefix, and the order matters for
        /// prefixes. A code that matches nothing keeps the previous policy. Each side uses its own
        /// client copy, so the two quotes do not share state.
        /// </summary>
        void ManageSelectedPlanChanged(Person sender)
        {            
            Plan plan = sender.mPlanSelected;

            if (plan == null)
            {
                if (sender == selectedIns1)
                    selectedPlanPolicy1 = null;
                else
                    selectedPlanPolicy2 = null;

                return;
            }

            if (plan.ControlCode.ToUpper().StartsWith("ENDOW"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyEndowment(myClient, selectedIns1, GetEndowmentType(plan.ControlCode.ToUpper()),
                    plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyEndowment(myClient2, selectedIns2, GetEndowmentType(plan.ControlCode.ToUpper()),
                    plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }
            else if (plan.ControlCode.ToUpper().Equals("FAMPROV"))
            {
                if (sender == selectedIns1)
                {                
                    selectedPlanPolicy1 = new PolicyFamilyProvider(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyFamilyProvider(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }
            else if (plan.ControlCode.ToUpper().Equals("WHLIFE"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyWholeLife(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyWholeLife(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }
            else if (plan.ControlCode.ToUpper().Equals("20YRLIFE"))
            {
                if (sender == selectedIns1)
                {                
                    selectedPlanPolicy1 = new Policy20YearLife(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new Policy20YearLife(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }               
            }

            else if (plan.ControlCode.ToUpper().StartsWith("DECR"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyDecrTerm(myClient, selectedIns1, GetTermFromControlCode(plan.ControlCode),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyDecrTerm(myClient2, selectedIns2, GetTermFromControlCode(plan.ControlCode),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }

            else if (plan.ControlCode.ToUpper().StartsWith("JOINT"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyJointDecrTerm(myClient, selectedIns1, GetTermFromControlCode(plan.ControlCode),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyJointDecrTerm(myClient2, selectedIns2, GetTermFromControlCode(plan.ControlCode),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }

            else if (plan.ControlCode.ToUpper().StartsWith("FUN"))
            {
                if (sender == selectedIns1)
                {                
                    selectedPlanPolicy1 = new PolicyFuneral(myClient, selectedIns1, plan.ControlCode.ToUpper(),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyFuneral(myClient2, selectedIns2, plan.ControlCode.ToUpper(),
                        plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }

            else if (plan.ControlCode.ToUpper().Equals("FAMPLAN"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyFamilyPlan(myClient);
                    // The family plan starts at its first menu value. It has no per-insured
                    // riders, so all rider boxes are cleared.
                    this.txtHSFaceLeft1.Text = selectedPlanPolicy1.FaceMenuItems[0].ToString();
                    ManageRiderCheckboxes(null, TableSide.Left);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyFamilyPlan(myClient2);
                    this.txtHSFaceRight1.Text = selectedPlanPolicy2.FaceMenuItems[0].ToString();
                    ManageRiderCheckboxes(null, TableSide.Right);
                }
            }

            else if (plan.ControlCode.ToUpper().StartsWith("GI")) 
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyGuarIssue(myClient, selectedIns1, plan.MinFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyGuarIssue(myClient2, selectedIns2, plan.MinFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }

            else if (plan.ControlCode.ToUpper().Equals("LIVBEN"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyLivingBenefits(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyLivingBenefits(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }

            else if (plan.ControlCode.ToUpper().StartsWith("RENE"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new Policy5YearRenTerm(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new Policy5YearRenTerm(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }                
            }
            else if (plan.ControlCode.ToUpper().Equals("ESCOSESA"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicyEscosesa(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    // The face text is primed with the second menu entry. SetFaceAndRiders then
                    // sets the face value from Unit for these two types.
                    this.txtHSFaceLeft1.Text = selectedPlanPolicy1.FaceMenuItems[1].ToString();
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicyEscosesa(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    this.txtHSFaceRight1.Text = selectedPlanPolicy2.FaceMenuItems[1].ToString();
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }
            else if (plan.ControlCode.ToUpper().Equals("SIDEFUND"))
            {
                if (sender == selectedIns1)
                {
                    selectedPlanPolicy1 = new PolicySideFund(myClient, selectedIns1, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    this.txtHSFaceLeft1.Text = selectedPlanPolicy1.FaceMenuItems[1].ToString();
                    SetFaceAndRiders(selectedPlanPolicy1, this.txtHSFaceLeft1);
                }
                else
                {
                    selectedPlanPolicy2 = new PolicySideFund(myClient2, selectedIns2, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                    this.txtHSFaceRight1.Text = selectedPlanPolicy2.FaceMenuItems[1].ToString();
                    SetFaceAndRiders(selectedPlanPolicy2, this.txtHSFaceRight1);
                }
            }
        }
        
        /// <summary>
        /// Carries the current face text over to a new policy only when it parses and lies within
        /// the plan limits. Parse errors are ignored, which leaves the policy default. Riders are
        /// then reconciled.
        /// </summary>
        void SetFaceAndRiders(QuickQuotePolicy policy, TextView txtFace)
        {
            try
            {
                if (policy.GetType().Equals(typeof(PolicyEscosesa)) || policy.GetType().Equals(typeof(PolicySideFund)))
                    policy.FaceValue = policy.Unit;
                else
                {
                    decimal faceValue = txtFace.Text.Length > 0 ? decimal.Parse(txtFace.Text) : 0;
                    if (faceValue != 0 && faceValue >= policy.MinFace && faceValue <= policy.MaxFace)
                        policy.FaceValue = faceValue;
                }
            }
            catch { }
            
            if (txtFace.Id == txtHSFaceLeft1.Id)
                ManageRiderCheckboxes(policy, TableSide.Left);
            else
                ManageRiderCheckboxes(policy, TableSide.Right);
        }

        /// <summary>
        /// Keeps the checked riders a new policy can carry, and unchecks the rest. Setting Checked
        /// raises CheckedChange, which goes to onCheckedChanged, and that can reprice or open a
        /// dialog. A null policy hides and clears every rider box.
        /// </summary>
        void ManageRiderCheckboxes(QuickQuotePolicy policy, TableSide ts)
        {
            if (ts == TableSide.Left)
            {
                if (policy != null)
                {
                    if (chkWPLeft.Checked)
                    {
                        if (policy.HasWaiverPremium)
                            policy.WaiverPremium = true;
                        else
                            chkWPLeft.Checked = false;
                    }
                    chkWPLeft.Visibility = policy.HasWaiverPremium ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkADLeft.Checked)
                    {
                        if (policy.HasAccDeath)
                            policy.AccDeathRider = true;
                        else
                            chkADLeft.Checked = false;
                    }
                    chkADLeft.Visibility = policy.HasAccDeath ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkDILeft.Checked)
                    {
                        if (policy.HasDisabilityIncome)
                        {                              
                            policy.DisabilityIncome = true;
                            try
                            {
                                // The DI plan number comes from the label's last character, as in
                                // "DI-2". A bare "DI" fails to parse and unchecks the box.
                                policy.DisabilityIncomePlan = int.Parse(chkDILeft.Text.Substring(chkDILeft.Text.Length - 1, 1));
                            }
                            catch
                            {
                                chkDILeft.Checked = false;
                            }
                        }
                        else
                            chkDILeft.Checked = false;
                    }
                    chkDILeft.Visibility = policy.HasDisabilityIncome ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkPBLeft.Checked)
                    {
                        if (policy.IsEligibleForPayorBenefit())
                        {
                            policy.HasPayorBenefit = true;
                            // A label ending in "1" means death and disability, and anything else
                            // means death only.
                            policy.DeathOnly = chkPBLeft.Text.Substring(chkPBLeft.Text.Length - 1, 1) == "1" ? false : true;
                        }

                        else chkPBLeft.Checked = false;
                    }
                    chkPBLeft.Visibility = policy.IsEligibleForPayorBenefit() ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkABLeft.Checked)
                    {
                        if (policy.HasAcceleratedBenefit)
                        {
                            policy.AcceleratedBenefit = true;
                            policy.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                        }
                        else
                        {
                            policy.AcceleratedBenefit = true;
                            policy.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                        }
                    }
                    chkABLeft.Visibility = policy.HasAcceleratedBenefit ? ViewStates.Visible : ViewStates.Invisible;
                }
                else
                {
                    chkWPLeft.Visibility = 
                        chkADLeft.Visibility = 
                        chkDILeft.Visibility = 
                        chkPBLeft.Visibility = 
                        chkABLeft.Visibility = ViewStates.Invisible;

                    chkWPLeft.Checked =
                        chkADLeft.Checked =
                        chkDILeft.Checked =
                        chkPBLeft.Checked =
                        chkABLeft.Checked = false;
                }
            }
            else
            {
                if (policy != null)
                {
                    if (chkWPRight.Checked)
                    {
                        if (policy.HasWaiverPremium)
                            policy.WaiverPremium = true;
                        else
                            chkWPRight.Checked = false;
                    }
                    chkWPRight.Visibility = policy.HasWaiverPremium ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkADRight.Checked)
                    {
                        if (policy.HasAccDeath)
                            policy.AccDeathRider = true;
                        else
                            chkADRight.Checked = false;
                    }
                    chkADRight.Visibility = policy.HasAccDeath ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkDIRight.Checked)
                    {
                        if (policy.HasDisabilityIncome)
                        {
                            policy.DisabilityIncome = true;
                            try
                            {
                                policy.DisabilityIncomePlan = int.Parse(chkDIRight.Text.Substring(chkDIRight.Text.Length - 1, 1));
                            }
                            catch
                            {
                                chkDIRight.Checked = false;
                            }
                        }
                        else
                            chkDIRight.Checked = false;
                    }
                    chkDIRight.Visibility = policy.HasDisabilityIncome ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkPBRight.Checked)
                    {
                        if (policy.IsEligibleForPayorBenefit())
                        {
                            policy.HasPayorBenefit = true;
                            policy.DeathOnly = chkPBRight.Text.Substring(chkPBRight.Text.Length - 1, 1) == "1" ? false : true;
                        }

                        else chkPBRight.Checked = false;
                    }
                    chkPBRight.Visibility = policy.IsEligibleForPayorBenefit() ? ViewStates.Visible : ViewStates.Invisible;

                    if (chkABRight.Checked)
                    {
                        if (policy.HasAcceleratedBenefit)
                        {
                            policy.AcceleratedBenefit = true;
                            policy.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                        }
                        else
                        {
                            policy.AcceleratedBenefit = true;
                            policy.AcceleratedBenefitPlan = QuickQuotePolicy.AcceleratedBenefitRider.Plan2;
                        }
                    }
                    chkABRight.Visibility = policy.HasAcceleratedBenefit ? ViewStates.Visible : ViewStates.Invisible;
                }
                else
                {
                    chkWPRight.Visibility =
                        chkADRight.Visibility =
                        chkDIRight.Visibility =
                        chkPBRight.Visibility =
                        chkABRight.Visibility = ViewStates.Invisible;

                    chkWPRight.Checked =
                        chkADRight.Checked =
                        chkDIRight.Checked =
                        chkPBRight.Checked =
                        chkABRight.Checked = false;
                }
            }
        }

        /// <summary>
        /// Unknown endowment codes fall back to the 20-year type.
        /// </summary>
        PolicyEndowment.EndowmentTypes GetEndowmentType(string planControlCode)
        {
            PolicyEndowment.EndowmentTypes ret = PolicyEndowment.EndowmentTypes.Endowment20yr;

            switch (planControlCode.ToUpper())
            {
                case "ENDOW18":
                    ret = PolicyEndowment.EndowmentTypes.Endowment18;
                    break;
                case "ENDOW20YR":
                    ret = PolicyEndowment.EndowmentTypes.Endowment20yr;
                    break;
                case "ENDOW65":
                    ret = PolicyEndowment.EndowmentTypes.Endowment65;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// The term comes from the digits after the prefix: "DECR" is 4 characters and "JOINT" is
        /// 5. For example, DECR20 gives 20. Anything that is not numeric throws FormatException.
        /// </summary>
        int GetTermFromControlCode(string ControlCode)
        {
            if (ControlCode.ToUpper().StartsWith("DECR"))
                return Convert.ToInt32(ControlCode.Substring(4));
            else
                return Convert.ToInt32(ControlCode.Substring(5));
        }

    }
}
