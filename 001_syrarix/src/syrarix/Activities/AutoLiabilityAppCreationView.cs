using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Fragment = Android.Support.V4.App.Fragment;
using FragmentActivity = Android.Support.V4.App.FragmentActivity;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

using formbuilder.Fragments;
using SyraRix.extensions;

namespace SyraRix.Activities
{
	/// <summary>
	/// Form view for picking a vehicle liability coverage, an expiry month and an installment
	/// count; it keeps the payment per installment and the last payment date in step with those
	/// choices.
	/// </summary>
	public class AutoLiabilityAppCreationView : RelativeLayout, DatePickerDialog.IOnDateSetListener
	{
		public AutoLiabilityPolicy SelectedPolicy { get; private set; }
		public int Installments { get; private set; }
		public bool RequiresOwnerInfo { get; private set; }
		/// <summary>
		/// The premium due per installment; Installments must not be 0.
		/// </summary>
		public decimal PremiumPerInstallment => (SelectedPolicy.Price / Installments).Ceiling();

		private RadioButton _selectedButton;

		private RadioButton PersonalVehicle { get; set; }
		private RadioButton PersonalVehicleNew { get; set; }
		private RadioButton CommercialVehicle { get; set; }
		private RadioButton CommercialVehicleNew { get; set; }
		private TextView PersonalVehiclePrice { get; set; }
		private TextView PersonalVehicleNewPrice { get; set; }
		private TextView CommercialVehiclePrice { get; set; }
		private TextView CommercialVehicleNewPrice { get; set; }
		private TextView PremiumDue { get; set; }
		private TextView LastPayment { get; set; }
		private Spinner InstallmentsSelector { get; set; }
		private CheckBox PolicyHolderNotVehicleOwner { get; set; }
		private Button ExpirationDate { get; set; }

		/// <summary>
		/// Starts two months ahead so the first expiry shown falls inside the range OnDateSet
		/// accepts without further picking.
		/// </summary>
		private DateTime selectedDate = DateTime.Now.AddMonths(2);
		/// <summary>
		/// Only one installment is offered until a date is picked; OnDateSet refills this same
		/// list.
		/// </summary>
		private List<int> installmentsList = Enumerable.Range(1, 1).ToList();

		public AutoLiabilityAppCreationView(Context context, IAttributeSet attrs)
			: base(context, attrs) {}

		public AutoLiabilityAppCreationView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle) {}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			FindViews();

			PersonalVehicle.Text         = AutoLiabilityPolicy.Private.Name;
			PersonalVehicleNew.Text      = AutoLiabilityPolicy.PrivateNew.Name;
			CommercialVehicle.Text       = AutoLiabilityPolicy.Commercial.Name;
			CommercialVehicleNew.Text    = AutoLiabilityPolicy.CommercialNew.Name;
			PersonalVehiclePrice.Text    = AutoLiabilityPolicy.Private.Price.FormatCurrency();
			PersonalVehicleNewPrice.Text = AutoLiabilityPolicy.PrivateNew.Price.FormatCurrency();
			CommercialVehiclePrice.Text  = AutoLiabilityPolicy.Commercial.Price.FormatCurrency();
			CommercialVehicleNewPrice.Text = AutoLiabilityPolicy.CommercialNew.Price.FormatCurrency();

			var adapter = new ArrayAdapter(Context, Android.Resource.Layout.SimpleSpinnerItem, installmentsList);
			adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			InstallmentsSelector.Adapter = adapter;


			PersonalVehicle.CheckedChange += (s, e) =>
				OnPolicySelected(s, e, AutoLiabilityPolicy.Private);
			PersonalVehicleNew.CheckedChange += (s, e) =>
				OnPolicySelected(s, e, AutoLiabilityPolicy.PrivateNew);
			CommercialVehicle.CheckedChange += (s, e) =>
				OnPolicySelected(s, e, AutoLiabilityPolicy.Commercial);
			CommercialVehicleNew.CheckedChange += (s, e) =>
				OnPolicySelected(s, e, AutoLiabilityPolicy.CommercialNew);

			ExpirationDate.Click += (s, e) =>
				ExpDateButtonClicked();

			// Fixes the button text as month/year, which OnPolicySelected parses back into a date,
			// so the format must stay parseable by DateTime.Parse.
			ExpirationDate.Text = GetExpiratinDate(selectedDate).ToString("MM/yyyy");
			// Set before checking a button, because checking one runs UpdateCalculations, which
			// divides by Installments.
			Installments = 1;
			// Must come after the CheckedChange handlers are attached so SelectedPolicy is set;
			// UpdateCalculations reads its Price and would fail on null.
			PersonalVehicle.Checked = true;
			PersonalVehicleNew.Visibility = ViewStates.Gone;
			PersonalVehicleNewPrice.Visibility = ViewStates.Gone;
			CommercialVehicleNew.Visibility = ViewStates.Gone;
			CommercialVehicleNewPrice.Visibility = ViewStates.Gone;

			InstallmentsSelector.ItemSelected += (s, e) =>
			{
				// Spinner positions are zero-based and the list starts at 1, so position 0 means
				// one installment.
				Installments = e.Position + 1;
				UpdateCalculations();
			};
			PolicyHolderNotVehicleOwner.CheckedChange += (s, e) =>
				RequiresOwnerInfo = e.IsChecked;
		}

		/// <summary>
		/// The radio buttons sit in separate layout rows, so this unchecks the last one by hand;
		/// the handler runs for both the check and the uncheck, and the uncheck returns early.
		/// </summary>
		void OnPolicySelected(object sender, CompoundButton.CheckedChangeEventArgs e, AutoLiabilityPolicy policy)
		{
			if ( ! e.IsChecked ) return;

			if (_selectedButton != null)
				_selectedButton.Checked = false;

			_selectedButton = (RadioButton)sender;
			SelectedPolicy = policy;
			// Parsed from the button text rather than taken from selectedDate, then moved to the
			// last day of that month.
			SelectedPolicy.ExpirationDate = GetExpiratinDate(DateTime.Parse(ExpirationDate.Text));

			UpdateCalculations();
		}
			
		/// <summary>
		/// Price divided by installments and rounded up, e.g. 148 over 3 gives 49.33 and a bit,
		/// shown as the ceiling. The last payment falls Installments - 1 months after today, so a
		/// single installment is due today. Zero installments marks an invalid expiry.
		/// </summary>
		void UpdateCalculations()
		{
			if (Installments != 0) {
				PremiumDue.Text = PremiumPerInstallment.FormatCurrency();
				LastPayment.Text = DateTime.Now.AddMonths(Installments - 1).ToShortDateString();
			} else {
				PremiumDue.Text = (0).FormatCurrency();
				LastPayment.Text = "";
			}
		}
		
		void FindViews()
		{
			PersonalVehicle = FindViewById<RadioButton>(Resource.Id.PersonalVehicle);
			PersonalVehicleNew = FindViewById<RadioButton>(Resource.Id.PersonalVehicleNew);
			CommercialVehicle = FindViewById<RadioButton>(Resource.Id.CommercialVehicle);
			CommercialVehicleNew = FindViewById<RadioButton>(Resource.Id.CommercialVehicleNew);
			PersonalVehiclePrice = FindViewById<TextView>(Resource.Id.PersonalVehiclePrice);
			PersonalVehicleNewPrice = FindViewById<TextView>(Resource.Id.PersonalVehicleNewPrice);
			CommercialVehiclePrice = FindViewById<TextView>(Resource.Id.CommercialVehiclePrice);
			CommercialVehicleNewPrice = FindViewById<TextView>(Resource.Id.CommercialVehicleNewPrice);
			PremiumDue = FindViewById<TextView>(Resource.Id.AutoLiabilityPremiumDue);
			LastPayment = FindViewById<TextView>(Resource.Id.AutoLiabilityLastPayment);
			InstallmentsSelector = FindViewById<Spinner>(Resource.Id.AL_NumInstallmentSelection);
			PolicyHolderNotVehicleOwner = FindViewById<CheckBox>(Resource.Id.PolicyHolderNotVehicleOwner);
			ExpirationDate = FindViewById<Button>(Resource.Id.PolicyExpirationButton);
		}


		/// <summary>
		/// Returns the last day of the month of the given date, e.g. any day in February 2024 gives
		/// 29 February 2024.
		/// </summary>
		private DateTime GetExpiratinDate(DateTime expDate)
		{
			int ExpMonthDays = DateTime.DaysInMonth(expDate.Year, expDate.Month);
			return new DateTime(expDate.Year, expDate.Month, ExpMonthDays);
		}

		void ExpDateButtonClicked()
		{
			// The picker opens at the date chosen last, or at the two-month default.
			var dialogFragment = DatePickerDialogFragment.From(selectedDate);
			dialogFragment.SetOnDateSetListener(this);

			FragmentActivity activity = (FragmentActivity)Context;
			FragmentTransaction ft = activity.SupportFragmentManager.BeginTransaction();
			// Removes any earlier picker so only one is shown; the transaction goes on the back
			// stack so Back closes the dialog.
			Fragment prev = activity.SupportFragmentManager.FindFragmentByTag("datepicker");
			if (prev != null) {
				ft.Remove(prev);
			}
			ft.AddToBackStack(null);


			dialogFragment.Show(ft, "datepicker");
		}

		/// <summary>
		/// monthOfYear is zero-based, hence the + 1. The expiry is moved to the end of its month
		/// before the month gap is measured.
		/// </summary>
		public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
		{
			DateTime expiratoinDateTime = GetExpiratinDate(new DateTime(year, monthOfYear + 1, dayOfMonth));
			int monthDiff = GetMonthDifference(expiratoinDateTime);

			selectedDate = expiratoinDateTime;
			SelectedPolicy.ExpirationDate = selectedDate;
			ExpirationDate.Text = selectedDate.ToString("MM/yyyy");
			installmentsList.Clear();

			// Two to eleven months ahead gives one installment fewer than the month gap, e.g. five
			// months allows 1 to 4. Under two months allows only one installment, and only when
			// the expiry is more than a week away.
			if (monthDiff >= 2 && monthDiff <= 11) {
				
				installmentsList.AddRange(Enumerable.Range(1, monthDiff - 1).ToList());

			} else if (monthDiff >= 0 && monthDiff < 2 && GetDaysDifference(expiratoinDateTime) > 7) {
				
				installmentsList.AddRange(Enumerable.Range(1, 1).ToList());

			} else {
				// The list stays empty and Installments is 0, so UpdateCalculations shows a zero
				// premium.
				Installments = 0;
				UpdateCalculations();
				Toast.MakeText(Application.Context, "Expiration date is invalid.", ToastLength.Long).Show();
			}

			// A new adapter is needed because the first one was built over the list before it was
			// refilled.
			InstallmentsSelector.Adapter = new ArrayAdapter(Context, Android.Resource.Layout.SimpleSpinnerItem, installmentsList);
		}

		private int GetMonthDifference(DateTime expirationDate)
		{
			// Counts calendar months only and ignores the day, e.g. from 31 January to 1 March
			// counts 2.
			return (12 * (expirationDate.Year - DateTime.Now.Year)) + expirationDate.Month - DateTime.Now.Month;
		}
			
		private int GetDaysDifference(DateTime expirationDate)
		{
			return (expirationDate.Date - DateTime.Now.Date).Days;
		}
	}

	/// <summary>
	/// Fixed set of four coverage types; the constructor is private, so these instances are the
	/// only ones. ExpirationDate can be set on these shared instances, so the change is seen by
	/// every user of the same type.
	/// </summary>
	public class AutoLiabilityPolicy
	{
		public static IEnumerable<AutoLiabilityPolicy> All()
		{
			return new List<AutoLiabilityPolicy>()
			{
				Private, PrivateNew, Commercial, CommercialNew
			};
		}
		/// <summary>
		/// Returns null when no type has the given plan code.
		/// </summary>
		public static AutoLiabilityPolicy ForPlanCode(string planCode)
		{
			return All().FirstOrDefault(x => x.PlanCode == planCode);
		}

		public static readonly AutoLiabilityPolicy Private = new AutoLiabilityPolicy(
			"VPU", "Privado", 99m);
		public static readonly AutoLiabilityPolicy PrivateNew = new AutoLiabilityPolicy(
			"VPN", "Privado Nuevo", 107.25m);
		public static readonly AutoLiabilityPolicy Commercial = new AutoLiabilityPolicy(
			"VCU", "Comercial", 148m);
		public static readonly AutoLiabilityPolicy CommercialNew = new AutoLiabilityPolicy(
			"VCN", "Comercial Nuevo", 160.33m);

		public string PlanCode { get; private set; }
		public string Name { get; private set; }
		public decimal Price { get; private set; }
		public DateTime ExpirationDate { get; set; }

		private AutoLiabilityPolicy(string planCode, string name, decimal price)
		{
			PlanCode = planCode;
			Name = name;
			Price = price;
		}
	}
}
