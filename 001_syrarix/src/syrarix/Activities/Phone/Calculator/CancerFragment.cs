using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using System;
using System.Linq;
using SyraRix.Adapters;
using formbuilder;
using PelvoFen.Domain.Calculator;
using PelvoFen;
using System.Json;

namespace SyraRix.Activities.Phone.Calculator
{
    [Activity(Label = "My Activity")]
    public class CancerFragment : BaseFragmentActivity
    {
        bool TypesLoaded = false;
        private const string TAG = "Cancer/";
        Person selectedInsured;
        Spinner spCancerInsuredType, spCancerProdType, spAccDeathFaceVal,
                spSicknessHospFaceVal, spICFaceVal, spFirstCancerDiagFaceVal,
                spFirstHeartDiagFaceVal, spBenefitUnitsFaceVal, spAccHospFaceVal, spRadioFaceVal;

        CheckBox chkBasic, chkTransplant, chkAccDeath, chkSicknessHosp,
                chkIC, chkFirstCancerDiag, chkFirstHeartDiag, chkERCare,
                chkBenefitUnits, chkAccHosp, chkRadio;

        TextView txtPremium, txtShowDetail, txtCreateCancerApp;
        RadioButton optTPD, optTPDPlus;
        ProgressDialog dialog;
        const int MAX_RIDERS_ALLOW = 11;
        #region methods

        public CancerFragment() : base(Resource.Layout.Cancer)
        {
        }


        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override void CreateControlsReference()
        {
            txtPremium = mViewGroup.FindViewById<TextView>(Resource.Id.txtPremiumVal);
            txtShowDetail = mViewGroup.FindViewById<TextView>(Resource.Id.txtShowDetail);
            txtCreateCancerApp = mViewGroup.FindViewById<TextView>(Resource.Id.txtCreateCancerApp);

            spCancerInsuredType = mViewGroup.FindViewById<Spinner>(Resource.Id.spCancerInsuredType);
            spCancerProdType = mViewGroup.FindViewById<Spinner>(Resource.Id.spCancerProdType);
            spAccDeathFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spAccDeathFaceVal);
            spSicknessHospFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spSicknessHospFaceVal);
            spICFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spICFaceVal);
            spFirstCancerDiagFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spFirstCancerDiagFaceVal);
            spFirstHeartDiagFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spFirstHeartDiagFaceVal);
            spBenefitUnitsFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spBenefitUnitsFaceVal);
            spAccHospFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spAccHospFaceVal);
            spRadioFaceVal = mViewGroup.FindViewById<Spinner>(Resource.Id.spRadioFaceVal);

            chkBasic = new CheckBox(this.Activity);

            optTPD = mViewGroup.FindViewById<RadioButton>(Resource.Id.optTPDMod);
            optTPDPlus = mViewGroup.FindViewById<RadioButton>(Resource.Id.optTPDPlus);
            optTPD.Checked = true;

            chkBasic = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkBasic);
            chkERCare = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkERCare);
            chkTransplant = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkTransplant);
            chkAccDeath = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkAccDeath);

            chkIC = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkIC);
            chkSicknessHosp = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkSicknessHosp);
            chkFirstCancerDiag = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkFirstCancerDiag);
            chkFirstHeartDiag = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkFirstHeartDiag);

            chkBenefitUnits = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkBenefitUnits);
            chkRadio = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkRadio);
            chkAccHosp = mViewGroup.FindViewById<CheckBox>(Resource.Id.chkAccHosp);
        }


        /// <summary>
        /// Binds the spinners with their values
        /// </summary>
        public override void BindSpinners()
        {
            try
            {
                var ListAdapter = new CalculatorInsuredListAdapter(this.Activity, mInsuredList.ToList());
                ListAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spCancerInsuredType.Adapter = ListAdapter;

                // Each face value spinner is filled before the handlers are attached in
                // SetHandles.
                spSicknessHospFaceVal.Adapter = CreateFaceValAdapter("CancerSick");
                spAccDeathFaceVal.Adapter = CreateFaceValAdapter("CancerAcc");
                spICFaceVal.Adapter = CreateFaceValAdapter("CancerIC");
                spFirstCancerDiagFaceVal.Adapter = CreateFaceValAdapter("CancerFCD");
                spFirstHeartDiagFaceVal.Adapter = CreateFaceValAdapter("CancerFHD");
                spBenefitUnitsFaceVal.Adapter = CreateFaceValAdapter("CancerBenUnit");
                spRadioFaceVal.Adapter = CreateFaceValAdapter("Radiotherapy");
                spAccHospFaceVal.Adapter = CreateFaceValAdapter("CancerHospAcc");
            }
            catch (Exception ex)
            {
                // A failure here only logs the error, and the spinners keep whatever adapters were
                // already set.
                Console.WriteLine(ex.ToString());
            }
        }

        private ArrayAdapter<string> CreateFaceValAdapter(string rider)
        {
            // Face values for each spinner come from the database, keyed by the rider name passed
            // in.
            var adapter = new CalculatorStringListAdapter(this.Activity, DBTransactions.getFaceValues(rider));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        public override void SetHandles()
        {
            spCancerInsuredType.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spCancerProdType.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spAccDeathFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spSicknessHospFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spICFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spFirstCancerDiagFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spFirstHeartDiagFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spBenefitUnitsFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spRadioFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);
            spAccHospFaceVal.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SpinnerItemSelected);

            chkBasic.Click += ClickListener;
            chkTransplant.Click += ClickListener;
            chkAccDeath.Click += ClickListener;
            chkIC.Click += ClickListener;
            chkSicknessHosp.Click += ClickListener;
            chkFirstCancerDiag.Click += ClickListener;
            chkFirstHeartDiag.Click += ClickListener;
            chkERCare.Click += ClickListener;
            optTPD.Click += ClickListener;
            optTPDPlus.Click += ClickListener;
            chkBenefitUnits.Click += ClickListener;
            chkRadio.Click += ClickListener;
            chkAccHosp.Click += ClickListener;
            txtShowDetail.Click += ClickListener;

            // Setting Checked in code does not raise Click, so the first quote is produced by the
            // spinner selection events, not by this line.
            chkBasic.Checked = true;
            txtCreateCancerApp.Click += (sender, e) => CreateApplication();


            // Starts with all rider boxes enabled. The per-insured age check later disables them
            // if needed.
            EnableControls(true);
        }

        /// <summary>
        /// Handles the selected event of the insured, product type and face value spinners.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Android.Widget.Spinner)sender;
            string item = spinner.GetItemAtPosition(e.Position).ToString();
            int id = spinner.Id;

            switch (id)
            {
                case Resource.Id.spCancerInsuredType:
                    foreach (Person insured in mInsuredList)
                    {
                        // Insured entries are matched by their display string, so two people with
                        // the same ToString resolve to the first one.
                        if (insured.ToString().Equals(item))
                        {
                            selectedInsured = insured;
                            selectedInsured.InsuredsList = mInsuredList;
                            selectedInsured.MenuDescSelected = mMenuDescSelected;

                            // Stops the search without setting a plan type when the product
                            // spinner has no items yet, which is the case on the first selection
                            // before the list is loaded.
                            if (spCancerProdType.SelectedItem == null) { break; }

                            selectedInsured.CancerPlanType = spCancerProdType.SelectedItem.ToString();
                            selectedInsured.ProductDescSelected = spCancerProdType.SelectedItem.ToString();
                            break;
                        }
                    }


                    // The product list is loaded only once, from whichever insured is selected
                    // first. Later insured changes do not reload it.
                    if (!TypesLoaded)
                    {
                        var stringListAdapter = new CalculatorStringListAdapter(this.Activity, DBTransactions.getAllProductsDesc(selectedInsured));
                        stringListAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        spCancerProdType.Adapter = stringListAdapter;

                        TypesLoaded = true;
                    }

                    break;
                case Resource.Id.spCancerProdType:

                    if (selectedInsured != null)
                    {
                        // COUPLE, FAMILY and SINGLE PARENT plans are written for the primary
                        // insured. The insured spinner is locked and moved back to the primary.
                        if (String.Equals(item, "COUPLE", StringComparison.OrdinalIgnoreCase) || String.Equals(item, "FAMILY", StringComparison.OrdinalIgnoreCase) || String.Equals(item, "SINGLE PARENT", StringComparison.OrdinalIgnoreCase))
                        {
                            this.spCancerInsuredType.Enabled = false;
                            if (selectedInsured.ToString() != GetPrimaryInsured().ToString())
                            {
                                // SetSelection raises ItemSelected again for the insured spinner,
                                // which re-runs this handler with the primary.
                                SetInsuredToPrimary();
                            }
                        }
                        else
                        {
                            this.spCancerInsuredType.Enabled = true;
                        }

                        selectedInsured.CancerPlanType = item;
                        selectedInsured.ProductDescSelected = item;

                        // Riders are offered only up to age 65. Older insureds see them disabled,
                        // while the basic cover stays available.
                        if (selectedInsured.Age > 65)
                        {
                            EnableControls(false);
                        }
                        else
                        {
                            EnableControls(true);
                        }

                        ((CalculatorInsuredListAdapter)spCancerInsuredType.Adapter).NotifyDataSetChanged();
                    }
                    break;
            }

            // Runs for every spinner, including face value changes, so the premium always reflects
            // the current selections.
            manageRider();
        }

        /// <summary>
        /// Handles the event when an option has been clicked
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void ClickListener(object sender, EventArgs e)
        {
            switch (((View)sender).Id)
            {
                case Resource.Id.optTPDMod:
                case Resource.Id.optTPDPlus:
                case Resource.Id.chkBasic:
                    manageRider();
                    break;
                case Resource.Id.chkTransplant:
                    if (IsValidRider(chkTransplant)) manageRider();
                    break;
                case Resource.Id.chkERCare:
                    if (IsValidRider(chkERCare)) manageRider();
                    break;
                case Resource.Id.chkAccDeath:
                    if (IsValidRider(chkAccDeath))
                    {
                        // The face value spinner follows the checkbox, so an unticked rider's
                        // amount cannot be edited.
                        this.spAccDeathFaceVal.Enabled = this.chkAccDeath.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkSicknessHosp:
                    if (IsValidRider(chkSicknessHosp))
                    {
                        this.spSicknessHospFaceVal.Enabled = this.chkSicknessHosp.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkIC:
                    if (IsValidRider(chkIC))
                    {
                        this.spICFaceVal.Enabled = this.chkIC.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkFirstCancerDiag:
                    if (IsValidRider(chkFirstCancerDiag))
                    {
                        this.spFirstCancerDiagFaceVal.Enabled = this.chkFirstCancerDiag.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkFirstHeartDiag:
                    if (IsValidRider(chkFirstHeartDiag))
                    {
                        this.spFirstHeartDiagFaceVal.Enabled = this.chkFirstHeartDiag.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkBenefitUnits:
                    if (IsValidRider(chkBenefitUnits))
                    {
                        this.spBenefitUnitsFaceVal.Enabled = this.chkBenefitUnits.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkRadio:
                    if (IsValidRider(chkRadio))
                    {
                        this.spRadioFaceVal.Enabled = this.chkRadio.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.chkAccHosp:
                    if (IsValidRider(chkAccHosp))
                    {
                        this.spAccHospFaceVal.Enabled = this.chkAccHosp.Checked;
                        manageRider();
                    }
                    break;
                case Resource.Id.txtShowDetail:
                    showDetail();
                    break;
            }
        }

        private bool IsValidRider(CheckBox checkBox)
        {
            // Click fires after Checked has changed, but the rider list still holds the previous
            // selection because manageRider has not rebuilt it yet. The count therefore excludes
            // this click and any rider whose name starts with "BASIC". If it already reaches
            // MAX_RIDERS_ALLOW, the box is unchecked again.
            int countRiders = selectedInsured.getCancerRiders().Count(r => { return !r.RiderName.StartsWith("BASIC", StringComparison.OrdinalIgnoreCase); });

            // Unchecking is never blocked; only a new tick can exceed the limit.
            if ((checkBox.Checked) && (countRiders >= MAX_RIDERS_ALLOW))
            {
                checkBox.Checked = false;
                Toast.MakeText(this.Activity, 
                    string.Format("You can select a maximun of {0} Riders.", MAX_RIDERS_ALLOW), 
                    ToastLength.Long).Show();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enables or disables the cancer controls.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        private void EnableControls(bool value)
        {
            chkFirstCancerDiag.Enabled = value;
            chkFirstHeartDiag.Enabled = value;
            chkIC.Enabled = value;
            chkSicknessHosp.Enabled = value;
            chkTransplant.Enabled = value;
            chkAccDeath.Enabled = value;
            chkERCare.Enabled = value;
            chkBenefitUnits.Enabled = value;
            chkRadio.Enabled = value;
            chkAccHosp.Enabled = value;

            // A face value spinner is usable only while its rider box is both enabled and ticked.
            this.spAccDeathFaceVal.Enabled = this.chkAccDeath.Enabled && this.chkAccDeath.Checked;
            this.spFirstCancerDiagFaceVal.Enabled = this.chkFirstCancerDiag.Enabled && this.chkFirstCancerDiag.Checked;
            this.spFirstHeartDiagFaceVal.Enabled = this.chkFirstHeartDiag.Enabled && this.chkFirstHeartDiag.Checked;
            this.spICFaceVal.Enabled = this.chkIC.Enabled && this.chkIC.Checked;
            this.spSicknessHospFaceVal.Enabled = this.chkSicknessHosp.Enabled && this.chkSicknessHosp.Checked;
            this.spBenefitUnitsFaceVal.Enabled = this.chkBenefitUnits.Enabled && this.chkBenefitUnits.Checked;
            this.spRadioFaceVal.Enabled = this.chkRadio.Enabled && this.chkRadio.Checked;
            this.spAccHospFaceVal.Enabled = this.chkAccHosp.Enabled && this.chkAccHosp.Checked;
        }

        private void SetInsuredToPrimary()
        {
            // The insured adapter is looked up by the primary's display string, so the position
            // depends on the adapter holding those strings.
            var adapter = (ArrayAdapter)spCancerInsuredType.Adapter;
            spCancerInsuredType.SetSelection(adapter.GetPosition(GetPrimaryInsured().ToString()));
        }


        /// <summary>
        /// Fills the case values base on the selected cancer insured and type
        /// </summary>
        private void manageRider()
        {
            Rider curRider = null;
            string facevalstr;
            string curInsuredCancerType, teststr;
            bool usedHalfRider = false;

            if (selectedInsured == null || selectedInsured.CancerPlanType == String.Empty || selectedInsured.CancerPlanType == null || selectedInsured.CancerPlanType.Length == 0)
            { return; }

            // Riders and endorsements are rebuilt from scratch on every change, so nothing from an
            // earlier selection survives.
            selectedInsured.clearCancerRiders();
            selectedInsured.clearCancerEndorsements();
            // Refreshes the label right after clearing, so an early return for an over-65 insured
            // or spouse leaves the label showing the premium of the empty list.
            SetPremiumLabel();

            if (selectedInsured.Age > 65) { return; }

            curInsuredCancerType = selectedInsured.CancerPlanType;

            bool IsJoint = String.Equals(curInsuredCancerType, "COUPLE", StringComparison.OrdinalIgnoreCase) || String.Equals(curInsuredCancerType, "FAMILY", StringComparison.OrdinalIgnoreCase);

            // For COUPLE and FAMILY plans, the spouse's age also caps eligibility. A spouse over
            // 65 leaves the quote empty.
            if (IsJoint && GetSpouseInsured().Age > 65) { return; }
           
            //Primary rider
            if (chkBasic.Checked)
            {
                string decription;
                // The half-rider band applies only to joint plans where the primary has a spouse,
                // the primary is 55 or under and the spouse is over 55.
                if (IsJoint &&
                    GetPrimaryInsured().HasSpouse &&
                    GetPrimaryInsured().Age <= 55 &&
                    GetSpouseInsured().Age > 55)
                {
                    usedHalfRider = true;
                    // The trailing period is the only difference from the ordinary "Basic 55"
                    // descriptions. It marks the joint case where the primary is 55 or under and
                    // the spouse is over 55, so it must be kept exactly.
                    decription = optTPD.Checked ? "Basic 55." : "Basic 55 Plus.";
                    curRider = null;
                    curRider = new Rider(curInsuredCancerType, decription, decimal.One);
                }
                else if (selectedInsured.Age <= 55)
                {
                    decription = optTPD.Checked ? "Basic 55" : "Basic 55 Plus";
                    curRider = null;
                    curRider = new Rider(curInsuredCancerType, decription, decimal.One);
                }
                else if (selectedInsured.Age <= 65)
                {
                    decription = optTPD.Checked ? "Basic 65" : "Basic 65 Plus";
                    curRider = null;
                    curRider = new Rider(curInsuredCancerType, decription, decimal.One);
                }


                // Ages above 65 have already returned, so one of the three branches above has
                // always set curRider here.
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.BasicPlan)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            //Secondary riders
            if (chkTransplant.Checked)
            {
                curRider = null;
                curRider = new Rider(curInsuredCancerType, "Transplant", decimal.One);
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.OrganTransplant)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkERCare.Checked)
            {
                curRider = null;
                curRider = new Rider(curInsuredCancerType, "ER Care", decimal.One);
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.ERCare)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkAccDeath.Checked)
            {
                // Reads the text of the spinner's drawn selected view rather than its adapter
                // item, so the spinner must already have rendered a selection.
                facevalstr = LocalCommon.removeCurrencySymbols((spAccDeathFaceVal.SelectedView as TextView).Text);
                // Keeps only the first five characters of the face value and uses the first two as
                // the rider description suffix. For example, "25000.00" becomes "25000", and the
                // rider is "Acc 25" with face value 25000. The displayed text must have at least
                // five characters after currency symbols are removed.
                facevalstr = facevalstr.Substring(0, 5);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "Acc " + facevalstr.Substring(0, 2), decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.AccidentalDeath)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkSicknessHosp.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spSicknessHospFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "Sick " + facevalstr, decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.SickHospitalization)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkIC.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spICFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "IC " + facevalstr, decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.IntensiveCare)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkFirstCancerDiag.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spFirstCancerDiagFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "FD Cancer", decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.FirstCancerDiagnosis)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkFirstHeartDiag.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spFirstHeartDiagFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "FD Heart", decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.FirstHeartDiagnosis)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkBenefitUnits.Checked)
            {
                teststr = "";
                if (usedHalfRider)
                {
                    // Uses the same trailing-period descriptions as the basic rider, so the
                    // increase-unit rider follows the basic rider's age band.
                    teststr = optTPD.Checked ? "55." : "55 Plus.";
                }
                else if (selectedInsured.Age <= 55)
                {
                    teststr = optTPD.Checked ? "55" : "55 Plus";
                }
                else if (selectedInsured.Age <= 65)
                {
                    teststr = optTPD.Checked ? "65" : "65 Plus";
                }
                // The age check repeats the earlier guard, so this block always runs once the
                // insured has passed it.
                if (selectedInsured.Age <= 65)
                {
                    facevalstr = LocalCommon.removeCurrencySymbols((spBenefitUnitsFaceVal.SelectedView as TextView).Text);
                    curRider = null;
                    // The rider takes the selected unit count minus one, so a selection of 2
                    // prices one extra unit. The endorsement records 2 when the rider's face value
                    // is one and 1 otherwise.
                    curRider = new Rider(curInsuredCancerType, "Increase Unit " + teststr, decimal.Parse(facevalstr) - decimal.One);
                    selectedInsured.addCancerRider(curRider);
                    selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.IncreaseUnits)
                    .WithFaceAmount(curRider.FaceValue == decimal.One ? 2 : 1)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
                }
            }

            if (chkRadio.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spRadioFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "Radiotherapy", decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.Radiotherapy)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            if (chkAccHosp.Checked)
            {
                facevalstr = LocalCommon.removeCurrencySymbols((spAccHospFaceVal.SelectedView as TextView).Text);

                curRider = null;
                curRider = new Rider(curInsuredCancerType, "Acc Hosp", decimal.Parse(facevalstr));
                selectedInsured.addCancerRider(curRider);
                selectedInsured.addCancerEndorsement(new Endorsement.Builder(EndorsementType.AccidentalHospitalization)
                    .WithFaceAmount(curRider.FaceValue)
                    .WithPremium(curRider.Premium)
                    .WithCancerType(curInsuredCancerType.ToUpper())
                    .withPlanCode(curRider.PlanCode)
                    .Build());
            }

            SetPremiumLabel();

        }

        private void SetPremiumLabel()
        {
            decimal premium = selectedInsured.computeCancerPremium();
            // The "c2" format uses the device's current culture for the currency symbol and
            // separators.
            txtPremium.Text = "Premium: " + premium.ToString("c2");
        }

        /// <summary>
        /// Builds the form data from the selected riders and opens the application forms.
        /// </summary>
        private void CreateApplication()
        {
            // Does nothing when no rider is selected, for example when the basic box is unticked
            // and no rider is ticked.
            if (selectedInsured.getCancerRiders().Count > 0)
            {
                // Only COUPLE and FAMILY carry a second insured. SINGLE PARENT uses the base form
                // even though it also locks the insured to the primary.
                bool needSecondaryInsured = String.Equals(selectedInsured.CancerPlanType, "COUPLE", StringComparison.OrdinalIgnoreCase) || String.Equals(selectedInsured.CancerPlanType, "FAMILY", StringComparison.OrdinalIgnoreCase);

                JsonArray sspInfo = selectedInsured.JsonMetaInfo();

                JsonArray riders = new JsonArray();
                decimal premiumTotal = 0.0m;
                // Layout is a header row, then one row per rider, then a Total row whose empty
                // middle cells keep the columns aligned.
                riders.Add(new JsonArray(Rider.DEFAULT_HEADER_ARRAY));

                foreach (Rider rider in selectedInsured.getCancerRiders())
                {
                    riders.Add(rider.JsonInfo());
                    premiumTotal += rider.Premium;
                }

                // The total is formatted with the current culture's currency symbol and two
                // decimals.
                riders.Add(new JsonArray("Total", string.Empty, string.Empty, premiumTotal.ToString("c2")));

                JsonArray endorsements = EndorsementsJsonArray();

                var jsonObject = new JsonObject();
                var formDataBuilder = new FormDataBuilder(jsonObject);

                formDataBuilder
                    .addMetaInfo(sspInfo)
                    .addRiders(riders)
                    .addEndorsements(endorsements)
                    .primaryInsuredSex(selectedInsured.Gender == Person.Genders.Male)
                    .primaryInsuredDOB(selectedInsured.DateOfBirth)
                    .primaryInsuredPolicyAge(selectedInsured.PolicyAge())
                    .setPremium(Math.Round(premiumTotal, 2))
                    .setPremiumToCollect(Math.Round(premiumTotal, 2))
                    .addPlan(GetPolicyPlanCode())
                    .addNewPlan(GetPolicyPlanCode())
                    .addPlanName("Cancer")
                    .addKeyValuePair("cancer_plan_type", selectedInsured.CancerPlanType.ToUpper())
                    .addKeyValuePair("cancer_base_plan_type", optTPD.Checked ? "MOD" : "PLUS");

                if (needSecondaryInsured)
                {
                    // The spouse details come from the insured list, not from the selected
                    // insured.
                    formDataBuilder.addSecondaryInsured(GetSpouseInsured().Gender == Person.Genders.Male, GetSpouseInsured().DateOfBirth, GetSpouseInsured().PolicyAge());
                }


                FormCreationActivity.With(this.Activity)
                    .WithData(jsonObject.ToString())
                    .WithName(GetFormName(GetFormNumber(needSecondaryInsured)))
                    .WithForms(GetApplicableForms(needSecondaryInsured))
                    .ForClient(selectedInsured)
                    .Show();
            }
        }

        JsonArray EndorsementsJsonArray()
        {
            JsonArray endorsementArray = new JsonArray();
            foreach (var endorsement in selectedInsured.getCancerEndorsements())
            {
                endorsementArray.Add(endorsement.ToJson());
            }
            return endorsementArray;
        }

        /// <summary>
        /// True when any selected rider requires the supplemental form, which is then offered as
        /// optional.
        /// </summary>
        bool AddOptionalSupplementalForm()
        {
            var cntRidersSupplForm = selectedInsured.getCancerRiders().Count(r => { return r.SupplementalFormIsRequired; });
            return cntRidersSupplForm > 0;
        }

        List<ApplicableForm> GetApplicableForms(bool needSecondaryInsured)
        {
            List<ApplicableForm> forms = new List<ApplicableForm>();

            // Exactly one required base form is added, chosen by whether a second insured is
            // needed. The replacement and delivery consent forms are always optional.
            if (needSecondaryInsured)
            {
                forms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.CancerSecondary));
            }
            else
            {
                forms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.CancerBase));
            }
            forms.Add(ApplicableForm.GetOptionalForm(EApplicationForm.CancerReplacementPolicy));
            forms.Add(ApplicableForm.GetOptionalForm(EApplicationForm.ElectronicDeliveryConsent));

            if (AddOptionalSupplementalForm())
            {
                forms.Add(ApplicableForm.GetOptionalForm(EApplicationForm.SupplementalForm));
            }
            return forms;
        }

        public string GetFormNumber(bool needSecondaryInsured)
        {
            if (needSecondaryInsured)
            {
                return EApplicationForm.CancerSecondary.Number;
            }

            return EApplicationForm.CancerBase.Number;
        }

        private string GetFormName(string formNumber)
        {
            var queryBuilder = new formbuilder.repositories.FormProvider.QueryBuilder();
            ContentProviderQueryDTO queryDTO = queryBuilder.queryForFormName(formNumber);
            var cursor = this.Activity.ContentResolver.Query(queryDTO.ContentUri, queryDTO.QueryParameters, queryDTO.WhereClause, queryDTO.WhereArgs, queryDTO.OrderByClause);
            string form = "";
            // Returns an empty name when the content provider has no matching form.
            if (cursor.MoveToNext())
            {
                form = cursor.GetString(cursor.GetColumnIndex("name"));
            }
            cursor.Close();
            return form;
        }

        /// <summary>
        /// Shows the current calculation in a dialog.
        /// </summary>
        void showDetail()
        {

            if (selectedInsured.getCancerRiders().Count > 0) {

                try {
                    decimal sum;
                    sum = 0;

                    float textSize = 20;
                    int amount_marginright = 35;
                    int amount_marginleft = 35;

                    var inflater = (LayoutInflater)this.Activity.GetSystemService(Context.LayoutInflaterService);
                    var customContent = inflater.Inflate(Resource.Layout.CancerDetailDialog, null).FindViewById<LinearLayout>(Resource.Id.lycancerdetail);
                    var tablelayout = customContent.FindViewById<TableLayout>(Resource.Id.tlavrdetail);
                    TextView title = customContent.FindViewById<TextView>(Resource.Id.TitleDialog);
                    TextView planCode = customContent.FindViewById<TextView>(Resource.Id.planCode);

                    title.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
                    title.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
                
                    planCode.Text = "Plan Code : " + GetPolicyPlanCode();

                    var total = new TextView(this.Activity);
                    total.SetPadding(amount_marginleft, 10, 0, 0);
                    total.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);

                    var tvTotal = new TextView(this.Activity);
                    tvTotal.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
                    tvTotal.Text = "Total";

                    // The dialog title is overwritten on each pass, so it shows the plan of the
                    // last rider.
                    foreach (Rider rider in selectedInsured.getCancerRiders())
                    {
                        title.Text = rider.Plan;

                        TableRow tableRow = new TableRow(this.Activity);

                        var ridernameVal = new TextView(this.Activity);
                        ridernameVal.Text = rider.RiderName.ToString();
                        ridernameVal.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
                        tableRow.AddView(ridernameVal);

                        var pesosVal = new TextView(this.Activity);
                        pesosVal.Text = rider.Premium.ToString("c2");
                        pesosVal.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
                        pesosVal.SetPadding(amount_marginright, 0, amount_marginleft, 0);
                        pesosVal.Gravity = Android.Views.GravityFlags.Right;
                        tableRow.AddView(pesosVal);

                        tablelayout.AddView(tableRow, TableLayout.LayoutParams.MatchParent, TableLayout.LayoutParams.WrapContent);

                        // The dialog total is recomputed here instead of being read from the
                        // premium label.
                        sum += rider.Premium;
                    }

                    TableRow row = new TableRow(this.Activity);
                    total.Text = sum.ToString("c2");

                    row.AddView(tvTotal);
                    row.AddView(total);
                    tablelayout.AddView(row, TableLayout.LayoutParams.MatchParent, TableLayout.LayoutParams.WrapContent);

                    var builder = new Android.App.AlertDialog.Builder(this.Activity);
                    builder.SetView(customContent);
                    var dialog = builder.Create();
                    dialog.Show();
                }
                catch (Exception ex)
                {
                    // Errors while building the dialog are logged under TAG, and no dialog is
                    // shown.
                    Console.WriteLine(TAG + " " + ex.Message.ToString());
                }
            }
        }

        private void showWaitDialog()
        {
        }

        private void dismissWaitDialog()
        {
        }

        /// Returns Plan Code to send to backend
        private string GetPolicyPlanCode()
        {
            // Prefers the plan code of the first rider whose name contains "BASIC" anywhere,
            // ignoring case.
            var basicRifer = selectedInsured.getCancerRiders().Where(r => { return r.RiderName.IndexOf("BASIC", StringComparison.OrdinalIgnoreCase) >= 0; }).FirstOrDefault();

            // Keeps the last three characters, so "CAN123" becomes "123". Codes of three
            // characters or fewer are not used from the basic rider.
            if ((basicRifer != null) && (basicRifer.PlanCode.Length > 3))
            {
                return basicRifer.PlanCode.Substring(basicRifer.PlanCode.Length - 3);
            }
            // Falls back to the first rider's code. With no riders it returns null, and short
            // codes are returned unchanged.
            var planCode = selectedInsured.getCancerRiders().FirstOrDefault()?.PlanCode;
            if (planCode?.Length > 3)
            {
                return planCode.Substring(planCode.Length - 3);
            }
            return planCode;
        }
        #endregion methods
    }
}
