using Android.Support.V4.App;
using Android.App;
using Android.Views;
using formbuilder.adapters;
using Android.Support.V4.View;
using ViewPagerIndicator;
using System.Collections.Generic;
using System.Json;
using IxbeRo.Domain;
using PelvoFen;
using PelvoFen.Domain.Calculator;
using SyraRix.Activities;
using SyraRix.Activities.Phone;

namespace formbuilder.Activities
{
    [Activity(Theme = "@style/StyledIndicators", Label = "Electronic Applications", Icon = "@drawable/ic_launcher")]
    public class FormSelectionActivity :
        FragmentActivity, 
        ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Null when no contextual action mode is open.
        /// </summary>
        public ActionMode ActionMode { get; set; } 

        private ViewPager pager;
        private FormSelectionPagerAdapter adapter;
        private TabPageIndicator indicator;

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Create our views for presentation in the Activity.
            this.SetContentView(Resource.Layout.FormSelectionLayout);

            this.pager = FindViewById<ViewPager>(Resource.Id.pager);

            // Create the adapter for the pager and register it.
            this.adapter = new FormSelectionPagerAdapter(this.SupportFragmentManager, new FormSelectionPagerAdapter.FormCategory[] { 
                new FormSelectionPagerAdapter.FormCategory(GetString(Resource.String.RequestedForms), 2),
                new FormSelectionPagerAdapter.FormCategory(GetString(Resource.String.SaledForms), 3),
                new FormSelectionPagerAdapter.FormCategory(GetString(Resource.String.CancelledAndApprovedForms), 6, 7),
                new FormSelectionPagerAdapter.FormCategory(GetString(Resource.String.SavedForms), 4) });
            // The adapter is set before the indicator is attached, since the indicator reads its
            // pages from the pager.
            this.pager.Adapter = this.adapter;

            // Create our page indicator for below the pager
            this.indicator = FindViewById<TabPageIndicator>(Resource.Id.indicator);

            // Set the indicator to use the pager we created above
            this.indicator.SetViewPager(this.pager);
            // The listener is registered on the indicator because the indicator has been attached
            // to the pager with SetViewPager.
            this.indicator.SetOnPageChangeListener(this);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.form_selection_menu, menu);
            return true;
        }

        /// <summary>
        /// The auto liability item opens the coverage, expiry and installments view in a dialog
        /// whose Create hands them on to the form creation wizard.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.form_selection_menu_auto_liability)
                return base.OnOptionsItemSelected(item);
            var view = (AutoLiabilityAppCreationView)LayoutInflater.Inflate(Resource.Layout.auto_liability_app_creation, null);
            new AlertDialog.Builder(this)
                .SetTitle(EApplicationForm.VehicleApplicantForm.Name)
                .SetView(view)
                .SetPositiveButton("Create", (s, e) => CreateAutoLiabilityApplication(view))
                .SetNegativeButton("Cancel", (s, e) => { })
                .Show();
            return true;
        }

        /// <summary>
        /// Passes the picks on as the calculator's quotes pass theirs; the premium to collect is
        /// the premium due per installment. Zero installments, the view's mark of an invalid
        /// expiry, creates nothing.
        /// </summary>
        private void CreateAutoLiabilityApplication(AutoLiabilityAppCreationView view)
        {
            if (view.Installments == 0)
                return;
            var policy = view.SelectedPolicy;
            var content = new JsonObject();
            new FormDataBuilder(content)
                .addPlan(policy.PlanCode)
                .addPlanName(policy.Name)
                .setPremium(policy.Price)
                .setPremiumToCollect(view.PremiumPerInstallment)
                .setInstallments(view.Installments)
                .setNewUsed(policy.PlanCode.Substring(2, 1))
                .setPersonalCommercial(policy.PlanCode.Substring(1, 1))
                .setPolicyHolderIsOwner(!view.RequiresOwnerInfo)
                .setCollectionType(CollectionType.SroNewBusiness.Code);
            FormCreationActivity.With(this)
                .WithData(content.ToString())
                .WithName(EApplicationForm.VehicleApplicantForm.Name)
                .WithForms(new List<ApplicableForm> { ApplicableForm.GetRequiredForm(EApplicationForm.VehicleApplicantForm) })
                .Show();
        }

        /// <summary>
        /// Called when the scroll state of the pager changes.
        /// </summary>
        /// <param name="state">The state.</param>
        public void OnPageScrollStateChanged(int state) { }

        /// <summary>
        /// Called when the pager is scrolled.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="positionOffset">The position offset.</param>
        /// <param name="positionOffsetInPixels">The position offset in pixels.</param>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetInPixels) { }

        /// <summary>
        /// Called when a new page is selected.
        /// </summary>
        /// <param name="position">The position.</param>
        public void OnPageSelected(int position)
        {
            // An open action mode is finished on every tab change so that its actions do not carry
            // over to the new tab.
            if (this.ActionMode != null)
                this.ActionMode.Finish();
        }
    }
}
