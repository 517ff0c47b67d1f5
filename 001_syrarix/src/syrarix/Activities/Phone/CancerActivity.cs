using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using View = Android.Views.View;
using PelvoFen.Domain.Calculator;
using SyraRix.Adapters;
using Android.Views;
using Android.Content.Res;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Orientation and keyboard changes are declared as handled here, so the activity is not
    /// recreated on them and the picked insured, plan and ticked riders survive.
    /// </summary>
    [Activity(Label = "Cancer", Theme = "@style/DefalutTheme", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CancerActivity : Activity
    {
        const string TAG = "Cancer/";
        List<Person> insuredList = new List<Person>();
        string menuDescSelected;

        Person selectedInsured;

        Spinner spCancerInsuredType, spCancerProdType;
        Spinner spAccDeathFaceVal, spSicknessHospFaceVal, spICFaceVal, spFirstCancerDiagFaceVal, spFirstHeartDiagFaceVal;
        CheckBox chkBasic, chkTransplant, chkAccDeath, chkSicknessHosp, chkIC, chkFirstCancerDiag, chkFirstHeartDiag,chkERCare;
        TextView txtPremium, txtShowDetail;
        ProgressDialog dialog;

        /// <summary>
        /// Order matters here. Views must be found before handlers are attached, and the insured
        /// list must be loaded before the insured spinner is bound.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CancerCalc);
            showWaitDialog();
            menuDescSelected = Intent.GetStringExtra("MenuDescSelected");
            CreateControlsReference();
            insuredList = LocalCommon.getInsureds(Intent);
            SetHandles();
            BindSpinners();

            // The basic coverage is always part of the quote. The agent cannot untick it, and it
            // is hidden because it has no place in the layout.
            chkBasic.Checked = true;
            chkBasic.Enabled = false;
            chkBasic.Visibility = ViewStates.Invisible;
            // This starts from a clean state: every rider is enabled but unticked, and every
            // amount spinner is disabled until its rider is ticked.
            EnableControls(true);

            dismissWaitDialog();
        }

        private void CreateControlsReference()
        {
            txtPremium = FindViewById<TextView>(Resource.Id.txtCancerPremium);
            txtShowDetail = FindViewById<TextView>(Resource.Id.txtShowDetail);

            spCancerInsuredType = FindViewById<Spinner>(Resource.Id.spCancerInsuredTypes);
            spCancerProdType = FindViewById<Spinner>(Resource.Id.spCancerProdType);
            spAccDeathFaceVal = FindViewById<Spinner>(Resource.Id.spCancerAccDeathFaceVal);
            spSicknessHospFaceVal = FindViewById<Spinner>(Resource.Id.spCancerSicknessHospFaceVal);
            spICFaceVal = FindViewById<Spinner>(Resource.Id.spCancerICFaceVal);
            spFirstCancerDiagFaceVal = FindViewById<Spinner>(Resource.Id.spCancerFirstCancerDiagFaceVal);
            spFirstHeartDiagFaceVal = FindViewById<Spinner>(Resource.Id.spCancerFirstHeartDiagFaceVal);

            // This checkbox is built in code rather than found in the layout, so it is never shown
            // or clicked. It only serves as the always-on flag for the basic rider in manageRider.
            chkBasic = new CheckBox(this);
            chkERCare = FindViewById<CheckBox>(Resource.Id.chkERCare);
            chkTransplant = FindViewById<CheckBox>(Resource.Id.chkTransplant);
            chkAccDeath = FindViewById<CheckBox>(Resource.Id.chkCancerAccDeath);
            chkIC = FindViewById<CheckBox>(Resource.Id.chkCancerIC);
            chkSicknessHosp = FindViewById<CheckBox>(Resource.Id.chkCancerSicknessHosp);
            chkFirstCancerDiag = FindViewById<CheckBox>(Resource.Id.chkCancerFirstCancerDiag);
            chkFirstHeartDiag = FindViewById<CheckBox>(Resource.Id.chkCancerFirstHeartDiag);
        }

        private void BindSpinners()
        {
            try
            {
                // The adapter gets a copy of the list, so later changes to insuredList do not
                // change the spinner's items.
                var insuredAdapter = new CalculatorInsuredListAdapter(this, insuredList.ToList());
                insuredAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spCancerInsuredType.Adapter = insuredAdapter;

                spSicknessHospFaceVal.Adapter = CreateFaceValAdapter("CancerSick");
                spAccDeathFaceVal.Adapter = CreateFaceValAdapter("CancerAcc");
                spICFaceVal.Adapter = CreateFaceValAdapter("CancerIC");
                spFirstCancerDiagFaceVal.Adapter = CreateFaceValAdapter("CancerFCD");
                spFirstHeartDiagFaceVal.Adapter = CreateFaceValAdapter("CancerFHD");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Finish();
            }
        }

        /// <summary>
        /// The choices for each rider's amount come from the local database, keyed by rider code.
        /// </summary>
        private ArrayAdapter<string> CreateFaceValAdapter(string rider)
        {
            ArrayAdapter<string> adapter = new CalculatorStringListAdapter(this, DBTransactions.getFaceValues(rider));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        private void SetHandles()
        {
            spCancerInsuredType.ItemSelected += SpinnerItemSelected;
            spCancerProdType.ItemSelected += SpinnerItemSelected;
            spAccDeathFaceVal.ItemSelected += SpinnerItemSelected;
            spSicknessHospFaceVal.ItemSelected += SpinnerItemSelected;
            spICFaceVal.ItemSelected += SpinnerItemSelected;
            spFirstCancerDiagFaceVal.ItemSelected += SpinnerItemSelected;
            spFirstHeartDiagFaceVal.ItemSelected += SpinnerItemSelected;

            chkBasic.Click += ClickListener;
            chkTransplant.Click += ClickListener;
            chkAccDeath.Click += ClickListener;
            chkIC.Click += ClickListener;
            chkSicknessHosp.Click += ClickListener;
            chkFirstCancerDiag.Click += ClickListener;
            chkFirstHeartDiag.Click += ClickListener;
            chkERCare.Click += ClickListener;

            txtShowDetail.Click += ClickListener;
        }

        /// <summary>
        /// All spinners share this handler. Whatever spinner fired, the quote is rebuilt at the
        /// end.
        /// </summary>
        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            string selectedItem = spinner.GetItemAtPosition(e.Position).ToString();
            switch (spinner.Id)
            {
                case Resource.Id.spCancerInsuredTypes:
                    // The insured is matched by display text. If no entry matches, selectedInsured
                    // keeps its earlier value, which can be null.
                    foreach (Person insured in insuredList)
                    {
                        if (insured.ToString().Equals(selectedItem))
                        {
                            selectedInsured = insured;
                            selectedInsured.MenuDescSelected = menuDescSelected;
                            selectedInsured.InsuredsList = insuredList;
                            break;
                        }
                    }

                    // Setting a new adapter on the plan spinner makes it fire its own selection
                    // later. That is what runs the plan case below for the new insured.
                    ArrayAdapter<string> adapter = new CalculatorStringListAdapter(this,DBTransactions.getAllProductsDesc(selectedInsured));
                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    spCancerProdType.Adapter = adapter;
                    break;
                case Resource.Id.spCancerProdType:
                    // A plan selection that arrives before any insured is chosen is ignored.
                    if (selectedInsured != null)
                    {
                        selectedInsured.CancerPlanType = selectedItem;
                        selectedInsured.ProductDescSelected = selectedItem;

                        // Above age 65 no optional rider may be added. Either way, EnableControls
                        // unticks every rider, so a plan change always clears the agent's rider
                        // choices.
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
            // This also runs for amount spinners, so changing an amount re-prices a rider that is
            // already ticked.
            manageRider();
        }

        private void ClickListener(object sender, EventArgs e)
        {
            switch (((View)sender).Id)
            {
                case Resource.Id.chkTransplant:
                case Resource.Id.chkERCare:
                    manageRider();
                    break;
                case Resource.Id.chkCancerAccDeath:
                    // Each amount spinner is usable only while its rider is ticked.
                    spAccDeathFaceVal.Enabled = chkAccDeath.Checked;
                    manageRider();
                    break;
                case Resource.Id.chkCancerSicknessHosp:
                    spSicknessHospFaceVal.Enabled = chkSicknessHosp.Checked;
                    manageRider();
                    break;
                case Resource.Id.chkCancerIC:
                    spICFaceVal.Enabled = chkIC.Checked;
                    manageRider();
                    break;
                case Resource.Id.chkCancerFirstCancerDiag:
                    spFirstCancerDiagFaceVal.Enabled = chkFirstCancerDiag.Checked;
                    manageRider();
                    break;
                case Resource.Id.chkCancerFirstHeartDiag:
                    spFirstHeartDiagFaceVal.Enabled = chkFirstHeartDiag.Checked;
                    manageRider();
                    break;
                case Resource.Id.txtShowDetail:
                    showDetail();
                    break;
            }
        }

        /// <summary>
        /// The value only controls whether the checkboxes are enabled. Amount spinners are always
        /// disabled and every box is unticked, whatever the value.
        /// </summary>
        private void EnableControls(bool value)
        {
            chkFirstCancerDiag.Enabled = value;
            chkFirstHeartDiag.Enabled = value;
            chkIC.Enabled = value;
            chkSicknessHosp.Enabled = value;
            chkTransplant.Enabled = value;
            chkAccDeath.Enabled = value;
            chkERCare.Enabled = value;

            spAccDeathFaceVal.Enabled = false;
            spFirstCancerDiagFaceVal.Enabled = false;
            spFirstHeartDiagFaceVal.Enabled = false;
            spICFaceVal.Enabled = false;
            spSicknessHospFaceVal.Enabled = false;

            chkFirstCancerDiag.Checked = false;
            chkFirstHeartDiag.Checked = false;
            chkIC.Checked = false;
            chkSicknessHosp.Checked = false;
            chkTransplant.Checked = false;
            chkAccDeath.Checked = false;
            chkERCare.Checked = false;
        }

        /// <summary>
        /// This rebuilds the insured's rider list from scratch from the current checkboxes, then
        /// re-prices it. Nothing happens until an insured with a plan is picked.
        /// </summary>
        private void manageRider()
        {
            Rider rider = null;
            if (selectedInsured == null || selectedInsured.CancerPlanType == string.Empty || selectedInsured.CancerPlanType == null || selectedInsured.CancerPlanType.Length==0 )
            {
                return;
            }
            string faceValue;
            string plan = selectedInsured.CancerPlanType;
            // Riders are cleared first, so an unticked box drops its rider and a re-run never adds
            // duplicates.
            selectedInsured.clearCancerRiders();

            if (chkBasic.Checked)
            {
                // The basic rider name depends on the age band: 65 and under, or over 65.
                if (selectedInsured.Age <= 65)
                {
                    rider = null;
                    rider = new Rider(plan, "Basic 65", 1);
                }
                else
                {
                    rider = null;
                    rider = new Rider(plan, "Basic 66", 1);
                }
                selectedInsured.addCancerRider(rider);
            }
            if (chkTransplant.Checked)
            {
                rider = null;
                rider = new Rider(plan, "Transplant", 1);
                selectedInsured.addCancerRider(rider);
            }

            if (chkERCare.Checked)
            {
                rider = null;
                rider = new Rider(plan, "ER Care", 1);
                selectedInsured.addCancerRider(rider);
            }

            if (chkAccDeath.Checked)
            {
                // Only the first five characters of the stripped text are kept. Both the rider
                // name and the amount come from them. For example, "25000" gives the name "Acc 25"
                // and the amount 25000. Text shorter than five characters makes Substring throw.
                faceValue = LocalCommon.removeCurrencySymbols(((TextView)spAccDeathFaceVal.SelectedView).Text);
                faceValue = faceValue.Substring(0, 5);
                rider = null;
                rider = new Rider(plan, "Acc " + faceValue.Substring(0, 2), decimal.Parse(faceValue));
                selectedInsured.addCancerRider(rider);
            }
            if (chkSicknessHosp.Checked)
            {
                // The amount text, with currency symbols removed, must parse as a decimal under
                // the current culture, or decimal.Parse throws.
                faceValue = LocalCommon.removeCurrencySymbols(((TextView)spSicknessHospFaceVal.SelectedView).Text);
                rider = null;
                rider = new Rider(plan, "Sick " + faceValue, decimal.Parse(faceValue));
                selectedInsured.addCancerRider(rider);
            }
            if (chkIC.Checked)
            {
                faceValue = LocalCommon.removeCurrencySymbols(((TextView)spICFaceVal.SelectedView).Text);
                rider = null;
                rider = new Rider(plan, "IC " + faceValue, decimal.Parse(faceValue));
                selectedInsured.addCancerRider(rider);
            }
            if (chkFirstCancerDiag.Checked)
            {
                faceValue = LocalCommon.removeCurrencySymbols(((TextView)spFirstCancerDiagFaceVal.SelectedView).Text);
                rider = null;
                rider = new Rider(plan, "FD Cancer", decimal.Parse(faceValue));
                selectedInsured.addCancerRider(rider);
            }
            if (chkFirstHeartDiag.Checked)
            {
                faceValue = LocalCommon.removeCurrencySymbols(((TextView)spFirstHeartDiagFaceVal.SelectedView).Text);
                rider = null;
                rider = new Rider(plan, "FD Heart", decimal.Parse(faceValue));
                selectedInsured.addCancerRider(rider);
            }

            // The "c2" format uses the device's current culture for the currency symbol, with two
            // decimals.
            decimal premium = selectedInsured.computeCancerPremium();
            txtPremium.Text = "Premium: " + premium.ToString("c2");
        }

        /// <summary>
        /// This shows one row per rider with its premium, plus a total row that adds up the
        /// premiums shown.
        /// </summary>
        private void showDetail()
        {
            try
            {
                var premium = new decimal();
                float txtSize = 20;
                int _firstChildMargin = 35, _secondChildMargin = 35;

                // The premium_layout view is passed as the root for inflation.
                LinearLayout layout = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.CalcPremDetail, FindViewById<ViewGroup>(Resource.Id.premium_layout));
                var tableLayout = layout.FindViewById<TableLayout>(Resource.Id.detailsTable);
                var planText = layout.FindViewById<TextView>(Resource.Id.planText);
                planText.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);

                TextView premiumTotal = new TextView(this);
                premiumTotal.SetPadding(_firstChildMargin, 10, 0, 0);
                premiumTotal.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
                TextView total = new TextView(this);
                total.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
                total.Text = "Total";

                // Every rider is built with the same plan, so the heading ends up as the plan of
                // the last rider. With no riders, the heading is left as inflated and the total is
                // zero.
                foreach (Rider rider in selectedInsured.getCancerRiders())
                {
                    planText.Text = rider.Plan;

                    TableRow tableRowCtrl = new TableRow(this);

                    TextView rowText = new TextView(this);
                    rowText.Text = rider.RiderName.ToString();
                    rowText.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
                    tableRowCtrl.AddView(rowText);

                    TextView value = new TextView(this);
                    value.Text = rider.Premium.ToString("c2");
                    value.SetTextSize(Android.Util.ComplexUnitType.Sp, txtSize);
                    value.SetPadding(_secondChildMargin, 0, _firstChildMargin, 0);
                    value.Gravity = GravityFlags.Right;
                    tableRowCtrl.AddView(value);
                    // The two numbers are MatchParent width and WrapContent height.
                    tableLayout.AddView(tableRowCtrl, -1, -2);

                    premium = premium + rider.Premium;
                }
                TableRow tableRow = new TableRow(this);
                premiumTotal.Text = premium.ToString("c2");
                tableRow.AddView(total);
                tableRow.AddView(premiumTotal);
                tableLayout.AddView(tableRow, -1, -2);

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetView(layout);
                builder.Create().Show();
            }
            catch (Exception e)
            {
                Console.WriteLine(TAG + " " + e.Message.ToString());
            }
        }

        private void showWaitDialog()
        {
            // The wait dialog is shown and dismissed within OnCreate, on the UI thread.
            dialog = null;
            dialog = new ProgressDialog(this, Android.Resource.Style.ThemeHoloDialog);
            dialog.SetTitle("Loading");
            dialog.SetMessage("Please wait...");
            dialog.Indeterminate = true;
            dialog.Show();
        }

        private void dismissWaitDialog()
        {
            dialog.Dismiss();
        }
    }
}
