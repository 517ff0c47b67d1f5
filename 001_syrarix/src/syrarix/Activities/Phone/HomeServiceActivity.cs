using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using SyraRix.Adapters;

using PelvoFen.Domain.Calculator;


namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Keyboard and orientation changes are handled in place, so the activity is not recreated and
    /// the selected persons and field values survive them.
    /// </summary>
    [Activity(Label = "Home Service", Theme = "@style/DefalutTheme", ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation), ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeServiceActivity : Activity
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

        private List<Person> insuredList = new List<Person>();
        private ProgressDialog dialog;
        
        private Person selectedIns1;
        private Person selectedIns2;

        string menuDescSelected;

        private bool bFirstEnter = true;

        private const string TAG = "Home Service/";
        // Constant choose product dialog
        private const string CHOOSE_PRODUCT = "CHOOSE PRODUCT";
        // Constant choose plan dialog
        private const string CHOOSE_PLAN = "CHOOSE PLAN";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.HomeServiceActivity);

            // The wait dialog is shown and dismissed in the same synchronous call, so it covers
            // only the setup done on the UI thread.
            ShowWaitDialog();

			// Load Menu description selected
			menuDescSelected = Intent.GetStringExtra("MenuDescSelected");

			// Obtains the insureds in a person list
			insuredList = LocalCommon.getInsureds(Intent);
            
            // All create reference of control in the layout
            CreateControlsReference();

            // Create Spinner from the insured list
            BindSpinners();

            // Create Events

            SetHandles();


            DismissWaitDialog();

        }

        private void CreateControlsReference()
        {
            
            //-- Left
            spHSInsurerTypeLeft = FindViewById<Spinner>(Resource.Id.spHSInsurerLeft);

            txtHSLeftProduct = FindViewById<TextView>(Resource.Id.txtHSProd1);

            txtHSLeftProduct.Text = CHOOSE_PRODUCT;

			txtHSFaceLeft1 = FindViewById<TextView>(Resource.Id.txtHSFace1);
			
            txtHSPremLeft1 = FindViewById<TextView>(Resource.Id.txtHSPrem1);
			
            txtHSFaceLeft2 = FindViewById<TextView>(Resource.Id.txtHSFace2);
			
            txtHSPremLeft2 = FindViewById<TextView>(Resource.Id.txtHSPrem2);
			
            txtHSFaceLeft3 = FindViewById<TextView>(Resource.Id.txtHSFace3);
			
            txtHSPremLeft3 = FindViewById<TextView>(Resource.Id.txtHSPrem3);


            //-- Right
            spHSInsurerTypeRight = FindViewById<Spinner>(Resource.Id.spHSInsurerRight);
            
			txtHSRightProduct = FindViewById<TextView>(Resource.Id.txtHSProd2);

			txtHSRightProduct.Text = CHOOSE_PRODUCT;

			txtHSFaceRight1 = FindViewById<TextView>(Resource.Id.txtHSFace4);
			
            txtHSPremRight1 = FindViewById<TextView>(Resource.Id.txtHSPrem4);
			
            txtHSFaceRight2 = FindViewById<TextView>(Resource.Id.txtHSFace5);
			
            txtHSPremRight2 = FindViewById<TextView>(Resource.Id.txtHSPrem5);
			
            txtHSFaceRight3 = FindViewById<TextView>(Resource.Id.txtHSFace6);
			
            txtHSPremRight3 = FindViewById<TextView>(Resource.Id.txtHSPrem6);

            //-----
            // detail
            txtHSLeftDetail = FindViewById<TextView>(Resource.Id.txtHSLeftDetail);

            txtHSRightDetail = FindViewById<TextView>(Resource.Id.txtHSRightDetail);
        }

        /// <summary>
        /// Both spinners share one adapter, so refreshing it updates both sides. If binding fails,
        /// the screen shows the message and closes.
        /// </summary>
        private void BindSpinners()
        {
            // Populates the spinner
            try
            {
                CalculatorInsuredListAdapter adapter = new CalculatorInsuredListAdapter(this, insuredList.ToList<Person>());

                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                spHSInsurerTypeLeft.Adapter = adapter;

				spHSInsurerTypeRight.Adapter = adapter;
            }
            catch(Exception e)
            {
                Toast.MakeText(this, e.Message.ToString(), ToastLength.Long).Show();
                this.Finish();
            }
        }

        private void SetHandles()
        {
            spHSInsurerTypeLeft.ItemSelected += SpinnerItemSelected;
            
			spHSInsurerTypeRight.ItemSelected += SpinnerItemSelected;

			txtHSLeftProduct.Click += ClickListener;

			txtHSRightProduct.Click += ClickListener;

            txtHSFaceLeft1.Click += ClickListener;
			
            txtHSFaceRight1.Click += ClickListener;
			
            txtHSPremLeft1.Click += ClickListener;
			
            txtHSPremRight1.Click += ClickListener;

            txtHSLeftDetail.Click += ClickListener;

            txtHSRightDetail.Click += ClickListener;
        }
        
        /// <summary>
        /// Matches the selected item to an insured by ToString and handles the first match only.
        /// The product and plan choices are cleared, so a plan chosen for another insured is never
        /// reused.
        /// </summary>
        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            string item = spinner.GetItemAtPosition(e.Position).ToString();

            switch(spinner.Id)
            {
                case Resource.Id.spHSInsurerLeft:

                    foreach(var insured in insuredList)
                    {
				   	    if(insured.ToString().Equals(item))
						{
							// The Person is made anew on each selection, so the quote is for the
							// insured chosen.
                            selectedIns1 = new Person(insured.GenderString, insured.Smoker, insured.DateOfBirth, insured.InsuredType);

                            selectedIns1.MenuDescSelected = menuDescSelected;
                            selectedIns1.ProductDescSelected = "";
                            selectedIns1.PlanControlDescSelected = "";
							selectedIns1.InsuredsList = insuredList;

                            // Re-Initializes the product description
                            txtHSLeftProduct.Text = CHOOSE_PRODUCT;

                            return;
                        }
                    }

                    break;
				case Resource.Id.spHSInsurerRight:

                    foreach (var insured in insuredList)
                    {
                        if (insured.ToString().Equals(item))
                        {
                            selectedIns2 = new Person(insured.GenderString, insured.Smoker, insured.DateOfBirth, insured.InsuredType);

                            selectedIns2.MenuDescSelected = menuDescSelected;
                            selectedIns2.ProductDescSelected = "";
                            selectedIns2.PlanControlDescSelected = "";
                            selectedIns2.InsuredsList = insuredList;

                            // Re-Initializes the product description
                            txtHSRightProduct.Text = CHOOSE_PRODUCT;

                            return;
                        }
                    }
					
					break;
            }
        }

        private void EditText_OnFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            
        }

        /// <summary>
        /// The face value and premium dialogs open only after a plan is chosen and the plan has a
        /// positive minimum and maximum face value.
        /// </summary>
        private void ClickListener(object sender, EventArgs e)
		{
            View v = (View)sender;

            switch(v.Id)
            {
                case Resource.Id.txtHSProd1:

                    ManageProductsAndPlans(selectedIns1, txtHSLeftProduct, spHSInsurerTypeLeft, CHOOSE_PRODUCT, DBTransactions.getAllProductsDesc(selectedIns1).ToList<string>(), 
                                           txtHSPremLeft1, txtHSFaceLeft1);
                    break;

                case Resource.Id.txtHSProd2:

                    ManageProductsAndPlans(selectedIns2, txtHSRightProduct, spHSInsurerTypeRight, CHOOSE_PRODUCT, DBTransactions.getAllProductsDesc(selectedIns2).ToList<string>(), 
                                           txtHSPremRight1, txtHSFaceRight1);
                    break;

                case Resource.Id.txtHSFace1:

                    if(selectedIns1.PlanControlDescSelected.Length > 0)
                    {
                        Plan plan = selectedIns1.GetPlan;

                        if(plan.MinFaceValue > 0 && plan.MaxFaceValue > 0)
                        {
                            CreateFaceValueDialog(selectedIns1, "Choose Face Value", txtHSFaceLeft1, plan.MinFaceValue, plan.MaxFaceValue, 10000, 0);
                        }
                    }

                    break;

                case Resource.Id.txtHSPrem1:

                    if (selectedIns1.PlanControlDescSelected.Length > 0)
                    {

                        Plan plan = selectedIns1.GetPlan;

                        if(plan.MinFaceValue > 0 && plan.MaxFaceValue > 0)
                        {
                            // The premium dialog bounds are the premiums at the plan's face value
                            // limits.
                            decimal minPrem = selectedIns1.Premium(plan.MinFaceValue);
                            decimal maxPrem = selectedIns1.Premium(plan.MaxFaceValue);

                            CreatePremiumDialog(selectedIns1, "Choose Premium", txtHSPremLeft1, minPrem, maxPrem, 10, 0);
                        }
                    }

					break;

				case Resource.Id.txtHSFace4:

					if (selectedIns2.PlanControlDescSelected.Length > 0)
					{

                        Plan plan = selectedIns2.GetPlan;

						if (plan.MinFaceValue > 0 && plan.MaxFaceValue > 0)
						{
                            CreateFaceValueDialog(selectedIns2, "Choose Face Value", txtHSFaceRight1, plan.MinFaceValue, plan.MaxFaceValue, 10000, 0);
						}
					}

					break;

				case Resource.Id.txtHSPrem4:

					if (selectedIns2.PlanControlDescSelected.Length > 0)
					{
                        Plan plan = selectedIns2.GetPlan;

						if (plan.MinFaceValue > 0 && plan.MaxFaceValue > 0)
						{
							decimal minPrem = selectedIns2.Premium(plan.MinFaceValue);
							decimal maxPrem = selectedIns2.Premium(plan.MaxFaceValue);

                            CreatePremiumDialog(selectedIns2, "Choose Premium", txtHSPremRight1, minPrem, maxPrem, 10, 0);
						}
					}

                    break;

                case Resource.Id.txtHSLeftDetail:
                    showDetail(selectedIns1, txtHSFaceLeft1.Text);
                    break;

                case Resource.Id.txtHSRightDetail:
                    showDetail(selectedIns2, txtHSFaceRight1.Text);
                    break;
            }

        }

        /// <summary>
        /// Shows either the product list or the plan list, depending on title. After a product is
        /// picked, the method calls itself with CHOOSE_PLAN. When the product has no plans, the
        /// product description also becomes the plan description.
        /// </summary>
        private void ManageProductsAndPlans(Person insured, TextView txtProduct, Spinner spinner, string title, IList<string> items, TextView txtPrem, TextView txtFaceVal)
        {
            AlertDialog.Builder b = new AlertDialog.Builder(this);
            b.SetTitle(title);
            b.SetCancelable(false);
            b.SetItems(items.ToArray(), (sender, args) =>
            {
                
                if(title.Equals(CHOOSE_PRODUCT))
                { // This option is run when click 'CHOOSE_PRODUCT' dialog

                    // Descriptions are stored upper-cased, and the plan lookup behind GetPlan uses
                    // these values.
                    insured.ProductDescSelected = items[args.Which].ToUpper();

					//enable buttons of face value and premium
                    txtFaceVal.Enabled = true;
					txtPrem.Enabled = true;


					List<string> products = DBTransactions.getAllPlanControlDesc(insured);

					if (products.Count > 0)
                    {
                        ManageProductsAndPlans(insured, txtProduct, spinner, CHOOSE_PLAN, products.ToArray(), txtPrem, txtFaceVal);

					}
                    else
                    {
						txtProduct.Text = items[args.Which].ToUpper();

						insured.PlanControlDescSelected = items[args.Which].ToUpper();

                        ((CalculatorInsuredListAdapter)spinner.Adapter).NotifyDataSetChanged();

                        Plan plan = insured.GetPlan;
                        
						// A fresh plan starts at its minimum face value, and the premium and
						// estimates are recalculated from it straight away.
						txtFaceVal.Text = plan.MinFaceValue.ToString();

                        // Recalculates face value and premium 
                        RecalculateValues(txtFaceVal);

					}

                }
                else if (title.Equals(CHOOSE_PLAN))
                { // This option is run when click 'CHOOSE_PLAN' dialog

                    txtProduct.Text = items[args.Which].ToUpper();

					insured.PlanControlDescSelected = items[args.Which].ToUpper();

                    //Disable the buttons face and premium if the plan is funeral
					if (insured.PlanControlDescSelected.ToUpper().StartsWith("FUN"))
					{
                        txtFaceVal.Enabled = false;
                        txtPrem.Enabled = false;

					}

					Plan plan = insured.GetPlan;

					txtFaceVal.Text = plan.MinFaceValue.ToString();

					((CalculatorInsuredListAdapter)spinner.Adapter).NotifyDataSetChanged();

					// Recalculates face value and premium 
					RecalculateValues(txtFaceVal);
                }
            }); Dialog d = b.Create(); d.Show();
        }

        /// <summary>
        /// Typing in a face value field clears the matching premium, and typing in a premium field
        /// clears the matching face value, so the two never show values that disagree. Enter
        /// triggers a recalculation.
        /// </summary>
        public void OnKey(object sender, View.KeyEventArgs keyEventArgs)
        {
            try
            {
                View view = (View)sender;
                
                switch(view.Id)
                {
                    case Resource.Id.txtHSFace1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSPremLeft1);
                        break;
                    case Resource.Id.txtHSFace4:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSPremRight1);
                        break;
                    case Resource.Id.txtHSPrem1:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSFaceLeft1);
                        break;
                    case Resource.Id.txtHSPrem4:
                        LocalCommon.clearTextViewWhenEnterNumber(keyEventArgs.Event, txtHSFaceRight1);
                        break;

                }

                if (keyEventArgs.Event.Action == KeyEventActions.Down && keyEventArgs.KeyCode == Keycode.Enter)
                {
                    // Recalculates face value and premium 
                    keyEventArgs.Handled = RecalculateValues(view);

                }

                keyEventArgs.Handled = false;
            }
            catch(Exception ex)
            {
                Log.Verbose(TAG, ex.ToString());
                System.Console.WriteLine(TAG + ex.ToString());
                keyEventArgs.Handled = false;
            }

        }

        /// <summary>
        /// Dispatches on which field was edited. A face value computes the premium, and a premium
        /// computes the face value. In both cases the two estimate pairs are filled. Returns true
        /// only when the fields were written. Empty text, or a face value out of the plan range,
        /// returns false and leaves the fields as they were.
        /// </summary>
        private bool RecalculateValues(View view)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);

			// The left-named locals are reused for the right side too; they only carry the ref
			// results of computeEstimatePremAndFace.
			decimal estimatePremLeft2 = 0;
			decimal estimateFaceLeft2 = 0;
			decimal estimatePremLeft3 = 0;
			decimal estimateFaceLeft3 = 0;

			switch (view.Id)
            {
				case Resource.Id.txtHSFace1:

					if (txtHSFaceLeft1.Text.Length > 0)
					{
						decimal faceVal = Decimal.Parse(txtHSFaceLeft1.Text);
                        string productDesc = txtHSLeftProduct.Text;

						Plan plan = selectedIns1.GetPlan;

                        // The range is inclusive at both ends. A value outside it shows a toast
                        // and changes nothing.
                        if (VerifyFaceValueRange(Decimal.Parse(txtHSFaceLeft1.Text), plan.MinFaceValue, plan.MaxFaceValue))
                        {
                            decimal premium = selectedIns1.Premium(faceVal);

                            txtHSPremLeft1.Text = Math.Round(premium, 2).ToString();

                            // plan.Prem keeps the premium without the service fee; showDetail adds
                            // the fee back to show the total.
                            plan.Prem = premium - plan.ServiceFee;

							selectedIns1.computeEstimatePremAndFace(premium, ref estimatePremLeft2, ref estimateFaceLeft2, ref estimatePremLeft3, ref estimateFaceLeft3);

							txtHSFaceLeft2.Text = estimateFaceLeft2.ToString();
							txtHSPremLeft2.Text = estimatePremLeft2.ToString();
							txtHSFaceLeft3.Text = estimateFaceLeft3.ToString();
							txtHSPremLeft3.Text = estimatePremLeft3.ToString();
							imm.HideSoftInputFromWindow(txtHSFaceLeft1.WindowToken, 0);

                            return true;

                        }
                        else
                        {
							return false;
                        }
					}

					break;

				case Resource.Id.txtHSPrem1:

                    if(txtHSPremLeft1.Text.Length > 0)
					{
						decimal premium = Decimal.Parse(txtHSPremLeft1.Text);

						decimal faceVal = selectedIns1.FaceValue(premium);

                        txtHSFaceLeft1.Text = Math.Round(faceVal, 2).ToString();
                        selectedIns1.GetPlan.Prem = premium - selectedIns1.GetPlan.ServiceFee;

						selectedIns1.computeEstimatePremAndFace(premium, ref estimatePremLeft2, ref estimateFaceLeft2, ref estimatePremLeft3, ref estimateFaceLeft3);

						txtHSFaceLeft2.Text = estimateFaceLeft2.ToString();
						txtHSPremLeft2.Text = estimatePremLeft2.ToString();
						txtHSFaceLeft3.Text = estimateFaceLeft3.ToString();
						txtHSPremLeft3.Text = estimatePremLeft3.ToString();

                        return true;

					}

					break;

				case Resource.Id.txtHSFace4:
                    
					if (txtHSFaceRight1.Text.Length > 0)
					{
						decimal faceVal = Decimal.Parse(txtHSFaceRight1.Text);

						Plan plan = selectedIns2.GetPlan;

						if (VerifyFaceValueRange(Decimal.Parse(txtHSFaceRight1.Text), plan.MinFaceValue, plan.MaxFaceValue))
						{
							decimal premium = selectedIns2.Premium(faceVal);

                            txtHSPremRight1.Text = Math.Round(premium, 2).ToString();

							// Same split as the left side: the stored premium excludes the service
							// fee.
							plan.Prem = premium - plan.ServiceFee;

							selectedIns2.computeEstimatePremAndFace(premium, ref estimatePremLeft2, ref estimateFaceLeft2, ref estimatePremLeft3, ref estimateFaceLeft3);

							txtHSFaceRight2.Text = estimateFaceLeft2.ToString();
							txtHSPremRight2.Text = estimatePremLeft2.ToString();
							txtHSFaceRight3.Text = estimateFaceLeft3.ToString();
							txtHSPremRight3.Text = estimatePremLeft3.ToString();
							imm.HideSoftInputFromWindow(txtHSFaceRight1.WindowToken, 0);

                            return true;

						}
						else
						{
							return false;
						}
					}

					break;

				case Resource.Id.txtHSPrem4:

					if (txtHSPremRight1.Text.Length > 0)
					{
						decimal premium = Decimal.Parse(txtHSPremRight1.Text);
						string productDesc = txtHSRightProduct.Text;

						decimal faceVal = selectedIns2.FaceValue(premium);

                        txtHSFaceRight1.Text = Math.Round(faceVal, 2).ToString();
                        selectedIns2.GetPlan.Prem = premium - selectedIns2.GetPlan.ServiceFee;

						selectedIns2.computeEstimatePremAndFace(premium, ref estimatePremLeft2, ref estimateFaceLeft2, ref estimatePremLeft3, ref estimateFaceLeft3);

						txtHSFaceRight2.Text = estimateFaceLeft2.ToString();
						txtHSPremRight2.Text = estimatePremLeft2.ToString();
						txtHSFaceRight3.Text = estimateFaceLeft3.ToString();
						txtHSPremRight3.Text = estimatePremLeft3.ToString();

                        return true;

					}


					break;
			}

            return false;

        }

        private bool VerifyFaceValueRange(decimal input, decimal min, decimal max)
        {
            if (input < min || input > max)
            {
                Toast.MakeText(this, "The face value will be between " + min.ToString() + " and " + max.ToString(), ToastLength.Long).Show();

                return false; 
            }

            return true;
        }
        
        private void ShowWaitDialog()
        {
            dialog = null;
            dialog = new ProgressDialog(this, Resource.Style.MyTheme);
            dialog.SetTitle("Loading");
            dialog.SetMessage("Please wait...");
            dialog.Indeterminate = true;
            dialog.Show();
        }

        private void DismissWaitDialog()
        {
            dialog.Dismiss();
        }

        /// <summary>
        /// Face value is picked in three nested dialogs, each one narrowing the range of the
        /// previous pick. recurCount 0 lists the plan minimum, then multiples of increment (10000)
        /// up to the maximum. recurCount 1 lists steps of 1000 and recurCount 2 lists steps of 100.
        /// Only a pick at stage 2 writes the value. For example, picking 30000, then 34000, then
        /// 34500 sets 34500.
        /// </summary>
        private void CreateFaceValueDialog(Person insured, string title, TextView txtFaceValue, decimal minFaceValue, decimal maxFaceValue, decimal increment, int recurCount)
        {
            List<string> items = new List<string>();
            decimal newMin;
            decimal newMax;

            switch (recurCount)
            {
                // The first item is always the plan minimum, even when it is not a multiple of the
                // increment. The loop then starts at one increment, so values below the minimum
                // can follow it.
                case 0:
                    items.Add(minFaceValue.ToString());
                    for (decimal i = increment; i <= maxFaceValue; i += increment)
                    {
                        items.Add(i.ToString());
                    }
                    break;
                case 1:
                        items.Add(minFaceValue.ToString());
                        // The stage 1 list starts one step above newMin, because newMin itself is
                        // added first. With newMin 30000 and newMax 39000, the list is 30000,
                        // 31000, …, 39000.
                        for (decimal i = (minFaceValue + 1000); i <= maxFaceValue; i += increment)
                        {
                            items.Add(i.ToString());
                        }

                    break;
                case 2:

                    items.Add(minFaceValue.ToString());

                    // Same layout as stage 1, one level finer. With newMin 34000 and newMax 34900,
                    // the list is 34000, 34100, …, 34900.
                    for (decimal i = (minFaceValue + 100); i <= maxFaceValue; i += increment)
                    {

                        items.Add(i.ToString());

                    }

                    break;
            }



            AlertDialog.Builder b = new AlertDialog.Builder(this);
            b.SetTitle(title);
            b.SetCancelable(false);
            b.SetItems(items.ToArray(), (sender, args) =>
            {
                switch (recurCount)
                {
                    case 0:
                        newMin = Decimal.Parse(items[args.Which]);
                        // A pick of 10000 or more opens a 10-step window of thousands, for example
                        // 30000 to 39000. A smaller pick (only the plan minimum can be smaller)
                        // opens a range up to 10000, for example 5000 to 10000.
                        if(newMin >= 10000)
                        {
                            newMax = newMin + 9000;
                        }
                        else
                        {
							newMax = 10000;
                        }
                        CreateFaceValueDialog(insured, title, txtFaceValue, newMin, newMax, 1000, 1);

                        break;
                    case 1:
                        newMin = Decimal.Parse(items[args.Which]);
                        // Opens a 10-step window of hundreds above the stage 1 pick, for example
                        // 34000 to 34900.
                        newMax = newMin + 900;
                        CreateFaceValueDialog(insured, title, txtFaceValue, newMin, newMax, 100, 2);
                        break;
                    case 2:

                        // The argument is a string, so the N format does not apply and the text
                        // keeps no group separators. Decimal.Parse below depends on that.
                        string formattedFaceValue = String.Format("{0:N}", items[args.Which].ToString());

                        txtFaceValue.Text = formattedFaceValue;

                        // The chosen face value is stored on the person before the recalculation,
                        // which reads it back from the text view.
                        insured.FaceValueSelected = Decimal.Parse(formattedFaceValue);

                        // Recalculates face value and premium 
                        RecalculateValues(txtFaceValue);

                        break;

                }
            });
            Dialog d = b.Create();
            d.Show();
        }

        /// <summary>
        /// Premium is picked in two nested dialogs. boundMinPrem and boundMaxPrem are the premiums
        /// at the plan's minimum and maximum face value. Stage 0 offers coarse steps of increment
        /// (10), and stage 1 offers steps of 1 within the coarse pick.
        /// </summary>
        private void CreatePremiumDialog(Person insured, string title, TextView txtPremium, decimal minPremium, decimal maxPremium, decimal increment, int recurCount)
        {
            List<string> items = new List<string>();

            decimal boundMinPrem = insured.Premium(insured.GetPlan.MinFaceValue);
            decimal boundMaxPrem = insured.Premium(insured.GetPlan.MaxFaceValue);

            decimal newMinPrem;
            decimal newMaxPrem;

            bool hasFirstElem = false;

            switch (recurCount)
            {
                case 0:
                    hasFirstElem = true;

                    // The first pass (i = 0) is replaced by the minimum premium, so the list reads
                    // min, 10, 20, … up to boundMaxPrem. With a minimum of 23.50 and a maximum of
                    // 61, the list is 23.50, 10, 20, 30, 40, 50, 60.
                    for (decimal i = 0; i <= boundMaxPrem; i += increment)
                    {
                        if(hasFirstElem)
                        {
                            items.Add(boundMinPrem.ToString());
                            hasFirstElem = false;
                        }
                        else
                        {
							items.Add(i.ToString());
                        }
                       
                    }

                    break;
                case 1:
                    hasFirstElem = true;
                    // The first pass shows the exact minimum. Later items are whole numbers from
                    // Convert.ToInt32, which rounds half to even. Once a step reaches the maximum
                    // premium, the exact maximum is added and the list stops, so no item goes past
                    // the plan's limit.
                    for (decimal i = minPremium; i <= maxPremium; i += increment)
                    {
                        if(hasFirstElem)
                        {
                            items.Add(minPremium.ToString());
                            hasFirstElem = false;
                        }
                        else if(!(i >= boundMaxPrem))
                        {
                            items.Add(Convert.ToInt32(i).ToString());
                        }
                        else
                        {
                            items.Add(boundMaxPrem.ToString());
                            break;
                        }
                    }
                    break;
            }


            AlertDialog.Builder b = new AlertDialog.Builder(this);
            b.SetTitle(title);
            b.SetCancelable(false);
            b.SetItems(items.ToArray(), (sender, args) =>
            {
                switch (recurCount)
                {
                    case 0:
                        
                        newMinPrem = Decimal.Parse(items[args.Which]);

                        // When the minimum itself is picked, the window ends at the next multiple
                        // of 10 above it; 23.50 gives 30. Any other pick is already a multiple of
                        // 10 and gets a window of 9, so 40 gives 40 to 49.
                        if (newMinPrem.Equals(boundMinPrem))
                        {
                            int i = 10;
                            for (; newMinPrem >= i; i += 10)
                            {
                                
                            }
                            newMaxPrem = i;
                        }
                        else
                        {
							newMaxPrem = newMinPrem + 9;
                        }


                        CreatePremiumDialog(insured, title, txtPremium, newMinPrem, newMaxPrem, 1, 1);

                        break;
                    case 1:

                        // Same as the face value case: the format leaves the string as is, so the
                        // premium text stays parseable.
                        string formattedPremium = String.Format("{0:N}", items[args.Which].ToString());

                        txtPremium.Text = formattedPremium;
                        
                        // Recalculates face value and premium 
                        RecalculateValues(txtPremium);

                        break;

                }
            });
            Dialog d = b.Create();
            d.Show();
        }

        /// <summary>
        /// Shows the rate, premium, service fee and total for the insured's current plan. Without a
        /// plan nothing is shown. Errors are only logged.
        /// </summary>
        private void showDetail(Person insured, String face)
        {
            try
            {
                decimal total = 0;
                Int32 colorBlue = Color.White;

                Plan plan = insured.GetPlan;

                if (plan == null)
                {
                    return;
                }

                LinearLayout layout = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.Calc_Detail_Nuevo, (ViewGroup)FindViewById(Resource.Id.relative_detail));

				TextView code;
                TextView faceValue;
                TextView rateService;
                TextView premium;
                TextView serviceFee;
                TextView totalPremium;

				code = layout.FindViewById<TextView>(Resource.Id.ageLeftDetail);
                faceValue = layout.FindViewById<TextView>(Resource.Id.detailFaceValLeft);
                rateService = layout.FindViewById<TextView>(Resource.Id.detailRateServiceLeft);
                premium = layout.FindViewById<TextView>(Resource.Id.detailPremiumLeft);
                serviceFee = layout.FindViewById<TextView>(Resource.Id.detailServiceFeeLeft);
				totalPremium = layout.FindViewById<TextView>(Resource.Id.detailTotalPremLeft);

                // The age label depends on the plan's age method. Any other code leaves the label
                // as the layout defines it.
                switch (plan.AgeCalcMethod)
                {
                    case "A":
                        code.Text = "Policy Age: " + insured.Age;
                        break;
                    case "N":
                        code.Text = "Policy Age: " + insured.AgeAtNearestBDay;
                        break;
                    case "F":
                        code.Text = "Combined Age: " + insured.CombinedAge;
                        break;
                }

                // face must parse as a decimal; a blank face field ends up in the catch below.
                faceValue.Text = Decimal.Parse(face).ToString("N2");
                rateService.Text = plan.Rate.ToString("N2");
                premium.Text = plan.Prem.ToString("N2");
                serviceFee.Text = plan.ServiceFee.ToString("N2");
                total = plan.Prem + plan.ServiceFee;
                totalPremium.Text = total.ToString("N2");

                AlertDialog.Builder alertDetail = new AlertDialog.Builder(this);

                alertDetail.SetView(layout);

                Dialog show = alertDetail.Create();

                show.Show();
            }
            catch(Exception ex)
            {
                Console.WriteLine("Home Service/ " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a two-column row: a description, then a value padded 35 px from it, both at 20
        /// sp.
        /// </summary>
        TableRow createTableRow(String desc, String value)
        {
            float textSize = 20;
            int paddingIndex = 35;
            int paddingRight = 35;

            TableRow row = new TableRow(this);
            row.SetPadding(paddingIndex, 0, paddingRight, 0);

            TextView descControl = new TextView(this);
            TextView valueControl = new TextView(this);

            valueControl.SetPadding(paddingIndex, 0, 0, 0);

            descControl.SetTextSize(ComplexUnitType.Sp, textSize);
			descControl.Text = desc;
			valueControl.SetTextSize(ComplexUnitType.Sp, textSize);
			valueControl.Text = value;

			row.AddView(descControl, 0);
			row.AddView(valueControl, 1);


            return row;

        }
    }
}
