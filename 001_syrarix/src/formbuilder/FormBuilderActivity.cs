using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using formbuilder.adapters;
using formbuilder.Fragments;
using static formbuilder.repositories.FormProvider;
using SyraRix;
using SyraRix.Activities.Phone;
using IxbeRo.Domain;
using ViewPagerIndicator;
using Resource = SyraRix.Resource;

namespace formbuilder
{
    [Activity(Label = "Electronic Applications", Theme = "@style/StyledIndicators", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FormBuilderActivity : FragmentActivity, ViewPager.IOnPageChangeListener, IFragmentValidationResultProvider
    {
        const string EXTRA_FORM_ID = "form-id";
        const string EXTRA_FORM_DATA = "form-data";
        private const String FORM_BUILDER = "FormBuilder";

        public static void Start(Context context, long formId)
        {
            Intent intent = CreateIntent(context, formId);
            context.StartActivity(intent);
        }

        public static string ImportData { set; get; }

        static FormBuilderActivity() {
            ImportData = "{}";
        }

        static Intent CreateIntent(Context context, long formId)
        {
            Intent result = new Intent(context, typeof(FormBuilderActivity));
            result.PutExtra(EXTRA_FORM_ID, formId);
            return result;
        }

        const int REQUEST_COLLECT = 1000;

        bool isUnderReview;

        bool IsUnderReview
        {
            get { return isUnderReview; }
            set
            {
                if (value != isUnderReview)
                {
                    isUnderReview = value;
                    InvalidateOptionsMenu();
                }
            }
        }

        ViewPager pager;
        FormPagerAdapter adapter;
        TabPageIndicator indicator;

        string json;
        long id;
        int status;
        string name;
        string formNumber;

        JsonValue form;
        Dictionary<int, ValidationResultWithTitle> _validationResults = new Dictionary<int, ValidationResultWithTitle>();
        JsonObject data;
        JsonValue pages;

        bool skipToLastIsAvailable;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.formbuilder__activity_form_builder);

            pager = FindViewById<ViewPager>(Resource.Id.formbuilder__form_pager);

            form = JsonValue.Parse(jsonFromAssets());

            data = form.Get("data", new JsonObject()) as JsonObject;
            pages = form.Get("controls", new JsonArray());

            AddDataFromExtras();
            adapter = new FormPagerAdapter(SupportFragmentManager, form, IsReadOnlyStatus());
            pager.Adapter = adapter;

            _validationResults.Clear();
            // One validation entry per input page, all starting invalid; the last page is the
            // review page and gets none. Five pages give keys 0 to 3.
            for (int i = 0; i < adapter.Count - 1; i++)
            {
            	_validationResults.Add(i, new ValidationResultWithTitle(adapter.GetTitle(i), false));
            }
            
            indicator = FindViewById<TabPageIndicator>(Resource.Id.formbuilder__form_indicator);
            indicator.SetViewPager(pager);

            //WARNING - We land on Review (last) page if the form status is complete!
            if (status == (int)FormStatusCode.Complete)
            {
                IsUnderReview = true;
                currentPagePosition = adapter.Count - 1;
                JumpToPage(currentPagePosition);
            }

            indicator.SetOnPageChangeListener(this);
        }

        bool IsReadOnlyStatus()
        {
            return status.In((int)FormStatusCode.Complete, (int)FormStatusCode.PendingProspect, (int)FormStatusCode.ApplicationDenied, (int)FormStatusCode.Inforce);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.formbuilder__menu_validate, menu);
            skipToLastItem = menu.FindItem(Resource.Id.formbuilder__menu_skip);
            skipToLastItem.SetVisible(skipToLastIsAvailable);
            menu.FindItem(Resource.Id.formbuilder__menu_reset).SetVisible(!IsUnderReview);
            menu.FindItem(Resource.Id.formbuilder__menu_validate).SetVisible(!IsUnderReview);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.formbuilder__menu_validate:
                    ((FormBuilderFragment)adapter.GetFragment(currentPagePosition)).Validate();
                    return true;

                case Resource.Id.formbuilder__menu_save:
                    Save();
                    Finish();
                    return true;

                case Resource.Id.formbuilder__menu_skip:
                    JumpToPage(adapter.Count - 1);
                    return true;

                case Resource.Id.formbuilder__menu_reset:
                    ((FormBuilderFragment)adapter.GetFragment(currentPagePosition)).Reset();
                    return true;

                default:
                    return false;
            }
        }
        
        void AddDataFromExtras()
        {
            // The import is single-use: it is reset to "{}" before parsing so the next form opened
            // does not receive the same data.
            var jsonString = ImportData;
            ImportData = "{}";

            var jsonObject = JsonValue.Parse(jsonString) as JsonObject;
            var json = jsonObject.Get("data", new JsonObject()) as JsonObject;
            foreach (var key in json.Keys)
            {
                // Imported keys overwrite any stored value of the same key.
                data[key] = json[key];
            }
        }

        public void JumpToPage(int position)
        {
            pager.SetCurrentItem(position, true);
        }

        string jsonFromAssets()
        {
        Log.Error(FORM_BUILDER, "Pulling JSON");
            id = Intent.GetLongExtra(EXTRA_FORM_ID, -1);
            // With no id, null is returned and JsonValue.Parse in OnCreate receives null.
            if (id == -1) return null;

            string[] columns = { Columns.ID_KEY, Columns.JSON_KEY, Columns.STATUS_KEY, Columns.NAME_KEY, Columns.NUMBER_KEY };
            
            var uri = Android.Net.Uri.WithAppendedPath(Constants.CONTENT_URI, id.ToString());

            // The query filters on "_id" rather than the appended-path uri built above.
            ICursor cursor = ContentResolver.Query(Constants.CONTENT_URI, columns,
                        "_id=?", new string[] { id.ToString() }, null);

            string json = null;
            if (cursor.MoveToFirst())
            {
                json = cursor.GetString(cursor.GetColumnIndex(Columns.JSON_KEY));
                // Status and form number come from the row; a new form keeps status 0 and is
                // inserted on the first store.
                status = cursor.GetInt(cursor.GetColumnIndex(Columns.STATUS_KEY));
                id = cursor.GetLong(cursor.GetColumnIndex(Columns.ID_KEY));
                name = cursor.GetString(cursor.GetColumnIndex(Columns.NAME_KEY));
                formNumber = cursor.GetString(cursor.GetColumnIndex(Columns.NUMBER_KEY));
            }
            cursor.Close();

            return json;
        }

        public void OnPageScrollStateChanged(int p0) {}
        public void OnPageScrolled(int position, float offset, int pixelOffset){}

        void updateValidationResults(int position, string title, bool result)
        {
            _validationResults[position] = new ValidationResultWithTitle(title, result);
        }

        /// <summary>
        /// The signature number is stored before saving so the ESIGN column and GetApp see it.
        /// </summary>
        public void Complete(string eSignNumber)
        {
            data["eSign"] = eSignNumber;
            SaveAndStoreInDatabase();
            if (IsProspect())
            {
                SaveProspect();
            }
            else
            {
                StartNewAndOtherBusinessActivity();
            }
        }

        bool IsProspect()
        {
            // Missing "is_prospect" counts as false, sending the form on to premium collection.
            return (bool)data.Get("is_prospect", false);
        }

        void SaveProspect()
        {
            var values = new ContentValues();
            values.Put(Columns.STATUS_KEY, (int)FormStatusCode.PendingProspect);
            // Status is written as PendingProspect, which is read-only, so the save on finishing
            // does not overwrite it.
            values.Put(Columns.DESCRIPTION_KEY, "Completed: " + DateTime.Now.ToString());
            StoreInDatabase(values);

            status = (int)FormStatusCode.PendingProspect;
            Finish();
        }

        void StartNewAndOtherBusinessActivity()
        {
            OtherBusinessDetailActivity.StartForResult(
                this,
                REQUEST_COLLECT,
                GetName(),
                GetPhone(),
                GetPremiumToCollect(),
                GetPlan(),
                GetApp(),
                true,
                (long)id,
                GetCollectionType()
            );
        }
		
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Results from controls that launched another activity are routed back by the tag
            // stored when they started it, then the shared slot is cleared so a later result
            // cannot reach the same view.
            ActivityViewTransaction transaction = ActivityViewTransaction.i;
            transaction.Result = new ActivityResult(requestCode, resultCode, data);

            var view = pager.FindViewWithTag(transaction.Tag);
            if (view != null)
            {
                ((formbuilder.controls.ImageCapture)view).OnActivityResult(transaction.Result);
                ClearViewResult();
            }
				if (requestCode == REQUEST_COLLECT)
				{
						if (resultCode == Result.Ok)
						{
						    // Successful premium collection ends the flow; OnPause then skips
						    // saving because Complete is a read-only status.
						    status = (int) FormStatusCode.Complete;
						    this.Finish();
                            return;
						}
					
						status = (int)FormStatusCode.InProgress;
						// A cancelled or failed collection reopens the form as in progress; any
						// extras returned are merged into the form's "data" before the JSON is
						// written back.
						foreach (var key in data?.Extras?.KeySet() ?? Enumerable.Empty<string>())
						{
						form.Apply(data.GetStringExtra (key), "data", key, "encoding");
						}
					
						var values = new ContentValues();
						values.Put(Columns.JSON_KEY, form.ToString());
						StoreInDatabase(values);
					
					Save();
				}
        }

        string buildFormName()
        {
            string firstAndLastName = GetName();
            string currentPlanName = GetPlanName();
            // A stored name like "Jane Doe - Term 20" keeps the plan text after its last '-', here
            // "Term 20".
            if (name.Contains("-"))
            {
            	var nameContents = name.Split('-');
            	currentPlanName = nameContents[nameContents.Length - 1].Trim();
            }
            
            // With no insured name the form is named by the plan alone.
            if (String.IsNullOrWhiteSpace(firstAndLastName)) return currentPlanName;
            return $"{firstAndLastName} - {currentPlanName}";
        }

        string GetPlanName()
        {
            return (string) data.Get("planName", "");
        }

        string GetName() {
            var primaryInsuredName = data.Get("primary_insured_name", new JsonObject());
            return $"{(string)primaryInsuredName.Get("firstName", "")} {(string)primaryInsuredName.Get("lastName", "")}".Trim();
        }

        string GetPhone() {
            var primaryInsuredPhoneNumber = data.Get("primary_insured_phone_number_1", new JsonObject());
            var primaryInsuredPhoneNumber2 = data.Get("primary_insured_phone_number_2", new JsonObject());
            // The first phone is used when it has a value; otherwise the second, else an empty
            // string.
            return (string)(primaryInsuredPhoneNumber.Get("value", null) ?? 
                primaryInsuredPhoneNumber2.Get("value", ""));
        }

        string GetPremiumToCollect() {
            return (string) data.Get("premium_to_collect", "");
        }

        string GetPlan() {
            return (string) data.Get("plan", "");
        }

        string GetCollectionType() {
            return (string) data.Get("collection_type", CollectionType.NewBusiness.Code);
        }

        string GetApp() {
            return (string) data.Get("eSign", null);
        }

        JsonObject GetPymentCashOrCheckObject(string value) {
            string cashOrCheck = String.IsNullOrEmpty(value) ? string.Empty : value;
            JsonObject paymentType = new JsonObject { { "payment_type", cashOrCheck } };
            JsonObject innerdata = new JsonObject { { "data", paymentType } };
            return new JsonObject { { "payment_check_or_cash", innerdata } };
        }

        JsonObject GetAmountPaidWithApplicationObject(string value) {
            var amountOfPremiumPaidWithApplication = String.IsNullOrEmpty(value) ? string.Empty : value;
            JsonObject innervalue = new JsonObject { { "value", amountOfPremiumPaidWithApplication } };
            return new JsonObject { { "amount_paid_with_application", innervalue } };
        }

        public void SaveAndStoreInDatabase () {
            // Read-only forms are never written back, which protects their final status.
            if(IsReadOnlyStatus()) return;
            Save();
            var values = new ContentValues();
            name = buildFormName();
            values.Put(Columns.JSON_KEY, form.ToString());
            // Each editable save resets the stored status to InProgress.
            values.Put(Columns.STATUS_KEY, (int) FormStatusCode.InProgress);
            values.Put(Columns.NAME_KEY, name);
            values.Put(Columns.NUMBER_KEY, formNumber);
            values.Put(Columns.DESCRIPTION_KEY, "Last Saved: " + DateTime.Now.ToString());
            values.Put(Columns.ESIGN_KEY, GetApp());
            StoreInDatabase(values);
        }

        protected override void OnPause() {
            base.OnPause ();

            // Only a finishing activity saves here; a pause for a launched activity relies on the
            // save in StartActivityFromView.
            if (this.IsFinishing) {
                SaveAndStoreInDatabase();
            }
        }

        public void Save()
        {
            // The review page exports nothing, so there is nothing to save.
            if (!adapter.IsInputPage(currentPagePosition))
                return;

            FormBuilderFragment fragment;
			// When in read only status save form  fragment validation.
			if (IsReadOnlyStatus())
			{
				fragment = ((FormBuilderFragment)adapter.GetFragment(currentPagePosition));                
				updateValidationResults(currentPagePosition, fragment.Title, fragment.IsValid());
				return;
			}

            fragment = ((FormBuilderFragment)adapter.GetFragment(currentPagePosition));
            JsonObject pageData = fragment.ExportData();
            updateValidationResults(currentPagePosition, fragment.Title, fragment.IsValid());
            InsertData(pageData);
        }

        public void StoreInDatabase(ContentValues values)
        {
            // The first store inserts a row and keeps its new id; every later store updates that
            // row.
            if (this.status == (int)FormStatusCode.NotStarted)
            {
                id = ContentUris.ParseId(ContentResolver.Insert(Constants.CONTENT_URI, values));
                status = (int)FormStatusCode.InProgress;
            }
            else
            {
                ContentResolver.Update(Constants.CONTENT_URI, values, "_id=?", new string[] { id.ToString() });
            }
        }

        private IMenuItem skipToLastItem;
        private int currentPagePosition;

        public void OnPageSelected(int position)
        {
            // Save runs before the position changes, so the page being left is exported and its
            // validation recorded, not the newly selected one.
            Save();
            currentPagePosition = position;
            // The review page and read-only forms hide the reset and validate menu items.
            IsUnderReview = position == adapter.Count - 1 || IsReadOnlyStatus();

            if (adapter.Count == position + 1)
            {
                // Once the review page has been reached, the skip item stays visible for the rest
                // of the session.
                skipToLastIsAvailable = true;
                InvalidateOptionsMenu();

                ((FormReviewFragment)adapter.GetFragment(currentPagePosition)).DisplayValidationResults(GetFragmentsValidationResults());
            }
            else
            {
                ((FormBuilderFragment)adapter.GetFragment(currentPagePosition)).ImportData(data);
            }
        }

        /// <summary>
        /// Ordered by key.
        /// </summary>
        public List<ValidationResultWithTitle> GetFragmentsValidationResults()
        {
           // Pages are listed in page order, whatever order they were validated in.
           return 
				_validationResults.Keys.OrderBy(x => x)
                                   .Select(x => _validationResults[x])
                                   .ToList();
        }

        void InsertData(JsonObject pageData)
        {
            foreach (var key in pageData.Keys)
            {
                if (data.ContainsKey(key))
                {
                    data[key] = pageData[key];
                }
                else
                {
                    data.Add(key, pageData[key]);
                }
            }
            
        }

        public JsonObject Data { get { return data; } }

        #region IfragmentValidationResultProvider implementation

        public void StartActivityFromView(string tag, Android.Content.Intent intent, int requestCode) {
            // The form is saved first because the app may not return to this activity in the same
            // state.
            SaveAndStoreInDatabase();
            ActivityViewTransaction.i.Tag = tag;
            this.StartActivityForResult(intent, requestCode);
        }

        public ActivityResult GetActivityResult(string tag) {
            ActivityViewTransaction transaction = ActivityViewTransaction.i;
            // A result is returned only to the view whose tag started the activity.
            if(tag.Equals(transaction.Tag))
                return transaction.Result;
            return null;
        }

        public void ClearViewResult() {
            ActivityViewTransaction.i.Tag = null;
            ActivityViewTransaction.i.Result = null;
        }

    #endregion
}
}
