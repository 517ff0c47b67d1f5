using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using IxbeRo.Domain;
using SyraRix.Utils;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;
using formbuilder.repositories;
using Android.Graphics.Drawables;
using BitmapFactory = Android.Graphics.BitmapFactory;
using Uri = Android.Net.Uri;
using SyraRix.Bundlers;
using Html = Android.Text.Html;

namespace SyraRix.Activities.Phone
{
    [Activity(Label = "RenreLio - New and Other Business", Theme = "@style/DefalutTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]    
    class OtherBusinessDetailActivity : BaseActivity<OtherBusinessDetailViewModel>
    {
        public const int DIALOG_PROCEED_WITH_SAVE = 1;
        public const int DIALOG_PROCEED_WITH_VOID = 2;

        const string CONTEXT_ACTION_VIEW = "View or Share";
        const string CONTEXT_ACTION_REMOVE = "Remove Photo";
        const string CONTEXT_ACTION_IMPORT = "Import Photo From Gallery";
        const string CONTEXT_ACTION_SAVE = "Save";

        /// <summary>
        /// Static so the capture path set before the camera or gallery is launched is still there
        /// when OnActivityResult runs, even if the activity instance has been recreated.
        /// </summary>
        static string TEMP_FILE_PATH;
        const int REQUEST_IMAGE_CAPTURE = 0xF000;
        const int REQUEST_NON_CASH_DETAILS = 5;
        const int REQUEST_PREVIEW_PHOTO = 12;
        const int REQUEST_IMPORT_PHOTO = 13;
        const string PREVIEW_PHOTO_FILE_NAME = "photo_preview.jpg";

        TableRow ImageRow { get; set; }
        ImageView Image1 { get; set; }
        ImageView Image2 { get; set; }

        /// <summary>
        /// Holds the tag of the image view waiting for a capture or import result. It is static for
        /// the same reason as TEMP_FILE_PATH.
        /// </summary>
        static string CaptureRequester = null;
        private JsonObject eApp = null;

        private readonly ControlModelMapper _mapper = new ControlModelMapper();

        public static void StartForResult(Activity context, int requestCode, string name, string phone, string premium, string plan, string app, bool isNewBusiness, long appId, string collectionType)
        {
            var intent = CreateIntent(context, name, phone, premium, plan, app, isNewBusiness, appId, collectionType );
            context.StartActivityForResult(intent, requestCode);
        }

        static Intent CreateIntent(
            Context context, 
            string name,
            string phone,
            string premium,
            string plan,
            string app,
            bool isNewBusiness,
            long appId,
            string collectionType
        )
        {
            var intent = new Intent(context, typeof(OtherBusinessDetailActivity));
            intent.PutExtra("name", name);
            intent.PutExtra("phone", phone);
            intent.PutExtra("premium", premium);
            intent.PutExtra("plan", plan);
            intent.PutExtra("app", app);

            intent.PutExtra("is_new_business", isNewBusiness);
            intent.PutExtra("app_id", appId);
            intent.PutExtra("collection_type", collectionType);            
            return intent;
        }

        private JsonObject LoadForm(long id) 
        {
            // Id 0 means no e-application was given, so the form stays null and nothing is
            // queried.
            if (id == 0) return null;

            ICursor cursor = this.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new String[] { "json" }, "_id=?", new String[] { id.ToString() }, null);

            // A missing row throws here, and the cursor is then left unclosed.
            if (!cursor.MoveToFirst()) 
                throw new ArgumentException("Form with id: " + id + " does not exist");

            JsonValue formJson = JsonValue.Parse(cursor.GetString(0));
            cursor.Close();
            return formJson.As<JsonObject>();
        }

        private long GetAppIdFromEsignNumber(string esignNumber)
        {
            // An empty esign gives id 0, which LoadForm treats as "no form".
            if (String.IsNullOrEmpty(esignNumber)) return 0;

            ICursor cursor = this.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new String[] { "_id" }, "esign=?", new String[] { esignNumber }, null);

            // A payment whose form is not on this device (an orphan, as CollectionsHealthActivity
            // lists them) gives id 0 too.
            if (!cursor.MoveToFirst())
                return 0;

            long id = long.Parse(cursor.GetString(0));
            cursor.Close();
            return id;
        }

        void setupMapper(bool includeNewBusiness)
        {
            _mapper.Clear();
            var mapB = new MappedControlBuilder(this, _mapper);

            // EDIT TEXT VIEWS
            mapB.AddEditText(
                Resource.Id.other_detail_name, 
                () => _viewModel.Name, 
                v => _viewModel.Name = v,  
                () => ControlShouldBeEnabled() && !IsNameLocked
            );            
            
            mapB.AddEditText(
                Resource.Id.other_detail_plan,
                () => _viewModel.Plan,
                v => _viewModel.Plan = v,
                () => ControlShouldBeEnabled() && !IsPlanLocked
            );

            mapB.AddEditText(
                Resource.Id.other_detail_phone_number,
                () => _viewModel.Phone,
                v => _viewModel.Phone = v,
                () => ControlShouldBeEnabled() && !IsPhoneLocked
            );

            mapB.AddEditText(
                Resource.Id.other_detail_app,
                () => _viewModel.AppOrPolicy,
                v => _viewModel.AppOrPolicy = v,  
                () => ControlShouldBeEnabled() && !IsPolicyLocked
            );

            mapB.AddEditText(
                Resource.Id.other_detail_premium,
                () => _viewModel.Premium,
                v => _viewModel.Premium = v,  
                () => ControlShouldBeEnabled() && !IsPremiumLocked
            );

            // READ ONLY TEXT VIEWS
            mapB.AddTextView(Resource.Id.other_detail_app_header, () => _viewModel.AppOrPolicyHeader);
            mapB.AddTextView(Resource.Id.other_detail_agentnumber, () => _viewModel.AgentNumber);
            mapB.AddTextView(Resource.Id.other_detail_total, () => "Total: " + _viewModel.Total + "  Discount: " + _viewModel.Discount);

            // SPINNERS
            mapB.AddSpinner(
                Resource.Id.other_detail_mode,
                CreateSpinnerArrayAdapter(_viewModel.Modes),
                () => _viewModel.Mode,
                v => _viewModel.Mode = v,
                ControlShouldBeEnabled
            );
            mapB.AddSpinner(
                Resource.Id.other_detail_type,
                CreateSpinnerArrayAdapter(_viewModel.GetApplicableTypes(includeNewBusiness)),
                () => _viewModel.Type,
                v => _viewModel.Type = v,
                () => ControlShouldBeEnabled() && !IsTypeLocked
            );
            mapB.AddSpinner(
                Resource.Id.other_detail_months,
                CreateSpinnerArrayAdapter(_viewModel.MonthsOptions),
                () => _viewModel.Months.ToString(),
                v => _viewModel.Months = int.Parse(v),
                () =>
                {
                    var collectionTypeFromIntent = Intent.GetStringExtra("collection_type");
                    // When no collection type is passed in, NewBusiness is assumed. Months is
                    // locked only for SroNewBusiness collections.
                    var collectionType = collectionTypeFromIntent != null ? CollectionType.GetCollectionType(collectionTypeFromIntent) : CollectionType.NewBusiness;
                    return ControlShouldBeEnabled() && collectionType != CollectionType.SroNewBusiness;
                }     
                
            );

            // BUTTONS
            var optionsButton = new ControlMap<Button>(FindViewById<Button>(Resource.Id.other_detail_go_to_non_cash_options)) { ShouldBeEnabledFunc = () => _viewModel.CanEnterNonCash && !_viewModel.ReadOnly };
            optionsButton.ViewTyped.Click += (s, e) =>
            {
                // Edits are pushed into the model first, so the non-cash screen and its later
                // result start from the values on screen.
                _mapper.MapToModelAll();
                _viewModel.EnterNonCash();
            };

            _mapper.Add(optionsButton);
        }

        void subscribeToViewModelEvents()
        {     
            // Refreshing skips the focused edit text so that typing in it is not overwritten
            // mid-edit.
            _viewModel.NonWriteableTextFieldsUpdated += _mapper.MapFromModelExceptFocusedEditTextValues;     
            _viewModel.ReadyToClose += () =>
            {
                // Only new business returns the collected amount and mode to the caller. Other
                // collections return Ok with no data.
                if (_viewModel.IsNewBusiness)
                {
                    var intent = new Intent();
                    intent.PutExtra("AmountCollected", _viewModel.Total.Amount.ToString());
                    intent.PutExtra("Mode", _viewModel.Mode);

                    SetResult(Result.Ok, intent);
                }
                else
                {
                    SetResult(Result.Ok);
                }
                
                Finish();                
            };
            
            _viewModel.NeedNonCashOptionDetails += (NonCashOption opt) =>
            {
                var intent = new Intent(this, typeof(NonCashOptionsDetailsActivity));
                var bundler = new NonCashOptionsBundle(intent);
                bundler.Bundle(new[] { opt });
                
                StartActivityForResult(intent, REQUEST_NON_CASH_DETAILS);               
            };

            _viewModel.ShowDialogFor += (saveOrCancel) =>
            {
                // true means save, false means void. Both dialogs end in SaveOrCancel.
                int dialogId = saveOrCancel ? DIALOG_PROCEED_WITH_SAVE : DIALOG_PROCEED_WITH_VOID;
                ShowDialog(dialogId);
            };
            _viewModel.OnCancelTransaction = this.OnCancelTransaction;
        }

        void setupViewModelForNewBusiness()
        {
            _viewModel.SaveApplication = () =>
            {
                var applicationSaver = new ApplicationSaver(this, eAppIdFromIntent(), eApp);
                applicationSaver.SaveApplication(_viewModel.Total.Amount.ToString(), _viewModel.Mode.ToString());
            };          
            // prefill data from collection sheet
            _viewModel.Name = Intent.GetStringExtra("name") ?? "";
            _viewModel.Phone = Intent.GetStringExtra("phone") ?? "";
            _viewModel.Premium = Intent.GetStringExtra("premium") ?? "";
            _viewModel.Plan = Intent.GetStringExtra("plan") ?? "";            
            _viewModel.AppOrPolicy = Intent.GetStringExtra("app") ?? "";

            // change default type
            var collectionTypeValue = Intent.GetStringExtra("collection_type");
            // The type is stored by its SpanishTranslation. When no collection type is passed in,
            // it defaults to new business.
            _viewModel.Type = collectionTypeValue != null ? CollectionType.GetCollectionType(collectionTypeValue).SpanishTranslation : CollectionType.NewBusiness.SpanishTranslation;
        }

        long eAppIdFromIntent()
        {
            return Intent.GetLongExtra("app_id", 0);
        }

        bool IsNewBusinessFromRecon() 
        {
            return Intent.GetBooleanExtra("is_new_business_from_recon", false);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.OtherCollectTransactionLayout);

            _viewModel.IsNewBusiness = Intent.GetBooleanExtra("is_new_business", false);
            // The New Business type is offered when a TXN_ID extra is present or when the caller
            // flagged new business.
            var includeNewBusiness = Intent.GetIntExtraNullable("TXN_ID").HasValue || _viewModel.IsNewBusiness;

            if (_viewModel.ReadOnly)
                FindViewById<TextView>(Resource.Id.other_detail_title).Text = "VOID COLLECTION";
            else
                FindViewById<TextView>(Resource.Id.other_detail_title).Text = "NEW OTHER COLLECTION";

            if (IsNewBusinessFromRecon())
            {
                // AppOrPolicy is read before setupViewModelForNewBusiness copies the "app" extra
                // into it, so unless the view model already holds a value, the esign lookup sees
                // an empty string and LoadForm gets id 0, which leaves eApp null.
                eApp = LoadForm(GetAppIdFromEsignNumber(_viewModel.AppOrPolicy));
            }
            else
            {
                eApp = LoadForm(eAppIdFromIntent());
            }

            // Images must be set up before the mapper, and eApp must be loaded before this call,
            // because HasImage and EncodedImage read it.
            SetupImages();
            setupMapper(includeNewBusiness);
            subscribeToViewModelEvents();
            hookupEditTextViews();

            if (_viewModel.IsNewBusiness)
            {
                // Prefill has to happen before the lock flags are computed, since any field that
                // arrives non-empty becomes read-only. Type is always locked for new business.
                this.setupViewModelForNewBusiness();
                IsNameLocked = !string.IsNullOrEmpty(_viewModel.Name);
                IsPhoneLocked = !string.IsNullOrEmpty(_viewModel.Phone);
                IsPremiumLocked = !string.IsNullOrEmpty(_viewModel.Premium);
                IsPlanLocked = !string.IsNullOrEmpty(_viewModel.Plan);
                IsPolicyLocked = !string.IsNullOrEmpty(_viewModel.AppOrPolicy);
                IsTypeLocked = true;
            }
                
            
            // The first full push to the controls happens after the prefill and locks, so enabled
            // states reflect them.
            _mapper.MapFromModelAll();
            SetupButtonBar();

            Window.SetSoftInputMode(SoftInput.StateHidden);
        }

        bool IsNameLocked { get; set; }
        bool IsPhoneLocked { get; set; }
        bool IsPremiumLocked { get; set; }
        bool IsPlanLocked { get; set; }
        bool IsPolicyLocked { get; set; }
        bool IsTypeLocked { get; set; }

        void ReadyToSaveOrVoid()
        {
            _mapper.MapToModelAll();
            _viewModel.PromptUserBeforeAction();
        }

        void hookupEditTextViews()
        {
            FindViewById<EditText>(Resource.Id.other_detail_name).SetFilters(
                new IInputFilter [] {
                    _viewModel.PersonNameFilter,
                    new InputFilterLengthFilter (_viewModel.PersonNameMaxLength)
                }
            );

            FindViewById<EditText>(Resource.Id.other_detail_phone_number).SetFilters(
                new IInputFilter[]
                {
                    _viewModel.NumbersOnlyFilter,
                    new InputFilterLengthFilter(10)
                }
            );

            FindViewById<EditText>(Resource.Id.other_detail_plan).SetFilters(
                new IInputFilter [] {
                    _viewModel.AlphaNumericFilter,
                    new InputFilterLengthFilter (_viewModel.PolicyPlanMaxLength)
                }
            );

            FindViewById<EditText>(Resource.Id.other_detail_premium).SetFilters(
                 new IInputFilter[] {
                    _viewModel.DecimalsOnlyFilter,
                    new InputFilterLengthFilter (7) // arbitrary number for 5 digits and two decimals
                }
            );

            FindViewById<EditText>(Resource.Id.other_detail_app).SetFilters(
                new IInputFilter [] {
                    _viewModel.AlphaNumericFilter,
                    new InputFilterLengthFilter (_viewModel.PolicyNumberMaxLength)
                }
            );
        }

        bool ControlShouldBeEnabled()
        {
            return !_viewModel.ReadOnly;
        }

        protected override Dialog OnCreateDialog(int id)
        {
            Dialog dialog = null;

            var builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DIALOG_PROCEED_WITH_SAVE:
                    builder.SetMessage(_viewModel.SaveNewOtherMessage);
                    builder.SetCancelable(false);
                    builder.SetNegativeButton("No", (s, e) => { });
                    builder.SetPositiveButton("Yes", (s, e) => { 
                        _viewModel.SaveOrCancel();
                    });

                    dialog = builder.Create();
                    break;

                case DIALOG_PROCEED_WITH_VOID:
                    builder.SetMessage(_viewModel.VoidNewOtherMessage);
                    builder.SetCancelable(false);
                    builder.SetNegativeButton("No", (s, e) => { });
                    builder.SetPositiveButton("Yes", (s, e) => { 
                        _viewModel.SaveOrCancel();
                    });
                    dialog = builder.Create();
                    break;
            }

            return dialog as Dialog;  
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_NON_CASH_DETAILS)
            {
                if (Result.Ok == resultCode)
                {
                    var bundler = new NonCashOptionsBundle(data);
                    var options = bundler.UnBundle();
                    // Only the first returned option is applied. An Ok result with an empty bundle
                    // would throw here.
                    var option = options.First();

                    _viewModel.SetNonCashOption(option);
                }
                // The controls are refreshed even when the options screen was cancelled.
                _mapper.MapFromModelAll();
            }
            else if (requestCode == REQUEST_IMAGE_CAPTURE && resultCode == Result.Ok)
            {
                // The image view is found by the tag stored in CaptureRequester when the capture
                // started. CaptureRequester is static, so it survives a rebuilt activity, and it
                // is cleared right after use so a later result cannot reach the wrong image.
                ReadCapturedBitmap((ImageRow.FindViewWithTag(CaptureRequester) as ImageView));
                CaptureRequester = null;
            }
            else if (requestCode == REQUEST_PREVIEW_PHOTO)
            {
                // The preview copy is deleted whatever the result code of the preview screen.
                Java.IO.File file = new Java.IO.File(SyraRix.Utils.PhotoUtils.TempFileDirectory, PREVIEW_PHOTO_FILE_NAME);
                if (file != null)
                {
                    file.Delete();
                }
            }
            else if(requestCode == REQUEST_IMPORT_PHOTO && resultCode == Result.Ok && data != null) 
            {
                var filePathResource = PhotoUtils.GetPathToImage(data.Data, this);
                if (!string.IsNullOrEmpty(filePathResource))
                {
                    Java.IO.File file = new Java.IO.File(filePathResource);
                    if (file != null)
                    {
                        // A gallery import reuses the capture path and goes through the same
                        // scaling and encoding as a camera photo.
                        TEMP_FILE_PATH = file.AbsolutePath;
                        ReadCapturedBitmap((ImageRow.FindViewWithTag(CaptureRequester) as ImageView));
                        CaptureRequester = null;

                    }
                }
            }

        }

        private void SetupButtonBar()
        {
            var saveButton = FindViewById(Resource.Id.save_button);
            saveButton.Visibility = _viewModel.ReadOnly ? ViewStates.Gone : ViewStates.Visible;
            saveButton.Click += (s, e) => ReadyToSaveOrVoid();

            var clearButton = FindViewById(Resource.Id.other_detail_clear_button);
            // Clear is shown only for editable collections that are not new business, since new
            // business fields come prefilled and may be locked.
            var shouldSeeClearButton = !_viewModel.ReadOnly && !IsNewBusiness();
            clearButton.Visibility = (shouldSeeClearButton ? ViewStates.Visible : ViewStates.Gone);           
            clearButton.Click += (s, e) =>
            {
               _viewModel.Reset();
               _mapper.MapFromModelAll();
            };

            var voidButton = FindViewById(Resource.Id.void_button);
            // Save and Void never show together. Void appears only in read-only mode.
            voidButton.Visibility = _viewModel.ReadOnly ? ViewStates.Visible : ViewStates.Gone;
            voidButton.Click += (s, e) => ReadyToSaveOrVoid();
        }

        private bool IsNewBusiness()
        {
            return Intent.GetBooleanExtra("is_new_business", false);
        }

        #region Image Handling
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            var options = GetContextMenuItemsForView(v);
            if (options.Count > 0)
            {
                menu.SetHeaderTitle("Choose Action");
                foreach(string option in options)
                {
                    // The item id carries the id of the view that opened the menu, so the handlers
                    // can tell Image1 from Image2.
                    menu.Add(Menu.None, v.Id, Menu.None, option);
                }
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // The menu item is matched by its title text. Because of that, the CONTEXT_ACTION
            // strings must stay unique and must match the text added in OnCreateContextMenu.
            switch (item.TitleFormatted.ToString())
            {
                case CONTEXT_ACTION_VIEW:
                    ViewPhoto(item.ItemId);
                    break;
                case CONTEXT_ACTION_REMOVE:
                    RemovePhoto(item.ItemId);
                    break;
                case CONTEXT_ACTION_SAVE:
                    ShowSaveDialog(item.ItemId);
                    break;
                case CONTEXT_ACTION_IMPORT:
                    ImportPhoto(item.ItemId);
                    break;        
            }

            return true;
        }

        private List<string> GetContextMenuItemsForView(View view)
        {
            var options = new List<string>();
            // View, Save and Remove appear only when this slot holds an encoding. Import is
            // offered whenever the screen is not read-only.
            if (!String.IsNullOrEmpty(EncodedImage(((string)view.Tag)))) {
                options.Add(CONTEXT_ACTION_VIEW);
                options.Add(CONTEXT_ACTION_SAVE);
                if (!_viewModel.ReadOnly) 
                {
                    options.Add(CONTEXT_ACTION_REMOVE);
                }
            }

            if (!_viewModel.ReadOnly)
            {
                options.Add(CONTEXT_ACTION_IMPORT);
            }
            return options;
        }

        private void OnCancelTransaction(IxbeRo.Domain.NonRegularTransaction transaction) 
        {
            if (String.IsNullOrEmpty(transaction.AppOrPolicy)) return;

            string esign = transaction.AppOrPolicy;
            
            var values = new ContentValues();
            // Cancelling puts the matching e-application back to draft, matched by its esign,
            // which is taken from AppOrPolicy. An empty AppOrPolicy leaves the form unchanged.
            values.Put("status", (int)FormProvider.Constants.FormStatus.Draft);
            values.Put("description", "Last Saved: " + DateTime.Now.ToShortDateString());          
            ContentResolver.Update(FormProvider.Constants.CONTENT_URI, values, "esign=?", new string[] { esign });

        }

        private void SetupImages()
        {
            ImageRow = FindViewById<TableRow>(Resource.Id.other_detail_image_header);

            Image1 = FindViewById<ImageView>(Resource.Id.other_detail_image_1);
            RegisterForContextMenu(Image1);
            string image1Key = "image_id_card";
            Image1.Tag = image1Key;

            Image2 = FindViewById<ImageView>(Resource.Id.other_detail_image_2);
            RegisterForContextMenu(Image2);
            string image2Key = "other_image_1";
            Image2.Tag = image2Key;

            if (!_viewModel.ReadOnly)
            {
                Image1.Click += OnImageClick;
                Image2.Click += OnImageClick;
            }

            // The photo row is shown only for new business, including new business from recon.
            ImageRow.Visibility = _viewModel.IsNewBusiness || IsNewBusinessFromRecon() ? ViewStates.Visible : ViewStates.Gone;
            if (HasImage(image1Key)) UpdateImage(Image1, EncodedImage(image1Key));
            if (HasImage(image2Key)) UpdateImage(Image2, EncodedImage(image2Key));
        }

        private string EncodedImage(string key)
        {    
            // Missing "data" or key objects fall back to empty objects, so a photo that was never
            // taken gives null rather than throwing. eApp itself must not be null here.
            return eApp.Get("data", new JsonObject()).Get(key, new JsonObject()).Get("encoding", null);
        }

        private bool HasImage(string key) 
        {
            // True only when a form was loaded and it has an entry under data for this key. The
            // entry may still hold a null encoding after a photo was removed.
            return eApp != null && eApp.Get("data", new JsonObject()).ContainsKey(key);
        }

        private void OnImageClick(object sender, EventArgs e)
        {
            var image = sender as ImageView;

            Intent picIntent = new Intent(MediaStore.ActionImageCapture);
            if (picIntent.ResolveActivity(PackageManager) != null)
            {
                Java.IO.File tempFile = SyraRix.Utils.PhotoUtils.CreateTempImageFile();
                // The path is saved before the camera starts, because the camera writes to this
                // file and ReadCapturedBitmap reads it back afterwards.
                TEMP_FILE_PATH = tempFile.AbsolutePath;

                if (tempFile != null)
                {
                   CaptureRequester = (string)image.Tag;
                   picIntent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(tempFile));
                   StartActivityForResult(picIntent, REQUEST_IMAGE_CAPTURE);
                }
            }
        }

        private void ViewPhoto(int viewId)
        {
            Intent intent = null;
            if (Image1.Id == viewId)
            {
                intent = PhotoUtils.PreviewPhoto(EncodedImage((string)Image1.Tag));
            }
            else if (Image2.Id == viewId)
            {
                intent = PhotoUtils.PreviewPhoto(EncodedImage((string)Image2.Tag));
            }
            if (intent != null)
            {
                StartActivityForResult(intent, REQUEST_PREVIEW_PHOTO);
            }
        }

        private void RemovePhoto(int viewId)
        {
            if (Image1.Id == viewId)
            {
               UpdateImage(Image1, null);
            }
            else if (Image2.Id == viewId)
            {
               UpdateImage(Image2, null);
            }
        }

        private void ShowSaveDialog(int viewId)
        {
            EditText editText = new EditText(this);

            new AlertDialog.Builder(this).SetTitle("Save Photo")
                .SetMessage("Save Location:" + SyraRix.Utils.PhotoUtils.TempFileDirectory.AbsolutePath + "\r\n\r\nEnter file name:")
                .SetView(editText)
                .SetPositiveButton("Save", (s, e) =>
                {
                    // A blank name shows a toast and then reopens the same dialog, so the user is
                    // asked again until a name is given or Cancel is pressed.
                    if (!string.IsNullOrWhiteSpace(editText.Text.Trim()))
                    {
                        var message = SavePhoto(viewId, editText.Text.Trim()) ? "Photo save succesffuly." : "Fail to save the photo.";
                        Toast.MakeText(this, message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(this, "You must enter a file name.", ToastLength.Long).Show();
                        ShowSaveDialog(viewId);
                    }
                })
                .SetNegativeButton("Cancel", (s, e) =>
                { }).SetCancelable(false).Show();
        }

        private bool SavePhoto(int viewId, string fileName)
        {
            bool isSaved = false;
            // Any view id other than Image1 is treated as Image2.
            if (Image1.Id == viewId)
            {
                isSaved = PhotoUtils.SavePhoto(EncodedImage((string)Image1.Tag), fileName, this);
            }
            else
            {
                isSaved = PhotoUtils.SavePhoto(EncodedImage((string)Image2.Tag), fileName, this);
            }
            return isSaved;
        }

        private void ImportPhoto(int viewId) 
        {
            if (Image1.Id == viewId)
            {
                CaptureRequester = (string)Image1.Tag;
            }
            else
            {
                CaptureRequester = (string)Image2.Tag;
            }

            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            StartActivityForResult(intent, REQUEST_IMPORT_PHOTO);
        }

        private void ReadCapturedBitmap(ImageView requester, bool deleteTempFile = false)
        {
            // The image is scaled with 600 as the limit and compressed as JPEG at quality 90
            // before being base64 encoded with default flags. The temp file is kept unless
            // deleteTempFile is true, and no caller here sets it.
            using (var bitmap = SyraRix.Utils.PhotoUtils.CreateScaledAndRotatedImage(TEMP_FILE_PATH, 600))
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                var encodedBitmap = Base64.EncodeToString(stream.ToArray(), 0);
                
                if (deleteTempFile)
                {
                    var temp = new Java.IO.File(TEMP_FILE_PATH);
                    temp.Delete();
                }

                UpdateImage(requester, encodedBitmap);
            }
        }
        private void UpdateImage(ImageView view, string newEncoding)
        {
            var tag = (string)view.Tag;
            // If the view model already holds the same encoding, nothing is written or redrawn.
            // This stops a repeat update from rewriting the stored form.
            if (_viewModel.GetImageData(tag) == newEncoding) return;

            SetImage(view, newEncoding, tag);
        }

        private void SetImage(ImageView view, string newEncoding, string key)
        {
            // In read-only (void) mode the photo is only shown. Neither the view model nor the
            // stored e-application is changed.
            if(!_viewModel.ReadOnly)
            {             
                _viewModel.ImageData[key] = newEncoding;
                // The stored e-application is updated under data.{key}.encoding, and then the
                // whole JSON is written back to the form row with the id from the intent. Clearing
                // a photo writes a null encoding rather than removing the key.
                eApp.Apply(newEncoding, "data", key, "encoding");             

                var values = new ContentValues();
                values.Put("json", eApp.ToString());
                this.ContentResolver.Update(FormProvider.Constants.CONTENT_URI, values, "_id=?", new String[] { eAppIdFromIntent().ToString() });
            }

            DisposeDrawable(view, () =>
            {
                if (!string.IsNullOrEmpty(newEncoding))
                {
                    Bitmap image = PhotoUtils.DecodeFromBase64(newEncoding);                   
                    view.SetImageBitmap(image);
                }
                else
                {
                    view.SetImageResource(Resource.Drawable.photo_thumbnail);
                }
            });               
        }

        public void DisposeDrawable(ImageView view, Action a)
        {
            var tag = (string)view.Tag;
            // The current drawable is captured before the new image is set. It is disposed only
            // when the view model held data for this tag, so the built-in thumbnail resource is
            // never disposed.
            var bitmap = _viewModel.GetImageData(tag) != null ? view.Drawable : null;
            
            a.RaiseIfNotNull();
            
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }

        public override void OnBackPressed()
        {            
            var intent = new Intent();
            // The current image encodings are handed back to the caller with a Canceled result.
            foreach (var kv in _viewModel.ImageData)
            {
                intent.PutExtra(kv.Key, kv.Value);
            }          

            SetResult(Result.Canceled, intent);           
            base.OnBackPressed();
        }
        #endregion
    }
}
