using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SyraRix.Adapters;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Declares the orientation, keyboard and screen size changes as handled here, so rotating or
    /// resizing does not recreate the activity and the already loaded insured list and selection
    /// are kept.
    /// </summary>
    [Activity(Label = "Accident", Theme = "@style/DefalutTheme",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AccidentActivity : Activity
    {
        Spinner spInsuredType;
        ProgressDialog dialog;

        TextView txtFace5;
        TextView txtFace10;
        TextView txtFace15;
        TextView txtFace20;

        List<Person> insuredList = new List<Person>();

        Person selectedInsured;
        private const string PRODUCT_DESC = "ACCIDENT";
        private const string TAG = "ACCIDENT/";

        string menuDescSelected;

        /// <summary>
        /// Reads the menu description and the serialized insureds from the launching intent, then
        /// binds the spinner; the wait dialog is shown and dismissed within this same call.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Accident);

            showWaitDialog();

            menuDescSelected = this.Intent.GetStringExtra("MenuDescSelected");

            // The insured list comes only from the intent extras written by the calculator screen;
            // a missing extra leaves nothing for the spinner to offer.
            insuredList = LocalCommon.getInsureds(Intent);

            CreateControlsReference();

            this.SetHandles();
            this.BindSpinners();
            dismissWaitDialog();
        }

        private void CreateControlsReference()
        {
            this.spInsuredType = (Spinner)this.FindViewById(Resource.Id.spInsuredType);

            this.txtFace5 = this.FindViewById<TextView>(Resource.Id.txtFace5);
            this.txtFace10 = this.FindViewById<TextView>(Resource.Id.txtFace10);
            this.txtFace15 = this.FindViewById<TextView>(Resource.Id.txtFace15);
            this.txtFace20 = this.FindViewById<TextView>(Resource.Id.txtFace20);
        }

        private void BindSpinners()
        {
            // ToList hands the adapter its own list instance, so later changes to insuredList do
            // not reach the spinner rows.
            var adapter = new CalculatorInsuredListAdapter(this, insuredList.ToList());
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spInsuredType.Adapter = adapter;
        }

        private void SetHandles()
        {
            this.spInsuredType.ItemSelected += SpinnerItemSelected;
        }

        /// <summary>
        /// The spinner matches its selection by display text, so Person.ToString must give a
        /// distinct string for each insured or the first match wins.
        /// </summary>
        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            var selected = spinner.GetItemAtPosition(e.Position).ToString();

            switch (spinner.Id)
            {
                case Resource.Id.spInsuredType:
                    foreach (Person person in insuredList)
                    {
                        if (person.ToString().Equals(selected))
                        {
                            // Stamps the chosen person with the menu and product descriptions
                            // before pricing, because Premium is called on this person and the
                            // plan context travels with it.
                            selectedInsured = person;
                            selectedInsured.InsuredsList = insuredList;
                            selectedInsured.MenuDescSelected = menuDescSelected;
                            selectedInsured.ProductDescSelected = PRODUCT_DESC;
                            selectedInsured.PlanControlDescSelected = PRODUCT_DESC;
                            ((CalculatorInsuredListAdapter)spInsuredType.Adapter).NotifyDataSetChanged();

                            break;
                        }
                    }

                    // Runs even when no person matched; selectedInsured then keeps its earlier
                    // value, or stays null on the first call, and the failure is caught in
                    // ComputeAccidentRate.
                    ComputeAccidentRate();
                    break;
            }
        }

        /// <summary>
        /// Prices all four face amounts in order; the first failure stops the rest, so later boxes
        /// keep their previous text.
        /// </summary>
        private void ComputeAccidentRate()
        {
            try
            {
                this.SetAccidentRate(txtFace5, Resource.Id.lblFAccident);
                this.SetAccidentRate(txtFace10, Resource.Id.lblSAccident);
                this.SetAccidentRate(txtFace15, Resource.Id.lblTAccident);
                this.SetAccidentRate(txtFace20, Resource.Id.lblForAccident);
            }
            catch (Exception e)
            {
                Android.Util.Log.Verbose(TAG + "computeAccidentRate - ", e.ToString());
                // This call passes the exception text as a format argument to a format string with
                // no placeholder, so only the tag prints here.
                Console.WriteLine(TAG + "computeAccidentRate - ", e.ToString());
            }
        }

        /// <summary>
        /// The face amount is taken from the label text, so the layout labels set the coverage
        /// being priced. For example, a label reading "$5,000.00" is stripped of its currency
        /// symbols and parsed to 5000 before Premium is called.
        /// </summary>
        private void SetAccidentRate(TextView txt, int lblFace)
        {
            decimal premium;
            var sFaceValue = LocalCommon.removeCurrencySymbols(this.FindViewById<TextView>(lblFace).Text);
            premium = selectedInsured.Premium(decimal.Parse(sFaceValue));
            // Rounds to two places, then formats as currency in the device culture.
            txt.Text = Math.Round(premium, 2).ToString("c2");
        }

        private void showWaitDialog()
        {
            dialog = null;
            // Clears any earlier reference before building a new dialog.
            dialog = new ProgressDialog(this, Resource.Style.Theme_Round_Indeterminate);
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
