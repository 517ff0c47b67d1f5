/*
 * Sets up the Android application process. On start it first registers the app's services, view
 * models, input filters and database access in the TinyIoC container, then prepares the local
 * "forms" table. Most registrations are factory lambdas that run when something is resolved, not
 * here. So they can read CurrentActivity, which activities set later, and can depend on
 * registrations that come after them. CurrentContext and CurrentActivity are static and shared by
 * every factory that reads them. The Connection, SyncSettings and CalcDBUpdater factories cache
 * their first result in captured locals, so each resolve after the first returns that same
 * instance.
 */
using Android.App;
using TinyIoC;
using Android.Content.PM;
using SyraRix.ViewModels;
using IxbeRo;
using IxbeRo.Repositories;
using PelvoFen;
using PelvoFen.Sync;
using PelvoFen.Services;
using SyraRix.Utils.IntentFilters;
using IxbeRo.Database;
using System;
using IxbeRo.Domain;
using Android.Database;
using Android.Database.Sqlite;
using Android.Content;
using System.IO;
using IxbeRo.Mappers;
using IxbeRo.Sync;
using PelvoFen.Services.NewOther;
using SyraRix.repositories;

namespace SyraRix
{
    [Application( Theme="@style/DefalutTheme")]
    public class SyraRixlication : Application
    {
        /// <summary>
        /// Holds the application until an activity is assigned through CurrentActivity, and then
        /// the most recently assigned activity.
        /// </summary>
        public static Context CurrentContext;
        static Activity _currentActivity;

        public SyraRixlication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public override void OnCreate()
        {
            // The container is filled before the forms table is touched, and CurrentContext is set
            // inside initTinyIoc before any factory can run.
            base.OnCreate();
            initTinyIoc();

            InitializeForms();
        }

        void InitializeForms()
        {
            var dbHelper = new formbuilder.repositories.DatabaseHelper(this);
            SQLiteDatabase db = dbHelper.WritableDatabase;
            // The blank forms of the last session go first, so a table that held only those is
            // seeded now.
            db.Delete("forms", "status=" + 5, null);
            // COUNT(0) counts every row, so seeding happens only when no row of any status is left
            // after the delete.
            ICursor c = db.RawQuery("SELECT COUNT(0) FROM forms", null);
            try
            {
                c.MoveToFirst();
                if (c.GetInt(0) == 0)
                {
                    // Each default form gets number "0", status 1, a description stamped with the
                    // current local time, and the JSON text of its asset file.
                    insert("Consent", "0", "Last Saved: " + DateTime.Now.ToString(), "consent.json", 1, db);
                    insert("Patriot Act", "0", "Last Saved: " + DateTime.Now.ToString(), "patriot.json", 1, db);
                    insert("Smoking Habits & Family Health", "0", "Last Saved: " + DateTime.Now.ToString(), "smoking_and_family_health.json", 1, db);
                    insert("Cancer Replacement Policy", "0", "Last Saved: " + DateTime.Now.ToString(), "cancer_replacement.json", 1, db);
                    insert("Supplemental Policy", "0", "Last Saved: " + DateTime.Now.ToString(), "supplement.json", 1, db);
                }
            }
            finally
            {
                // Closed in finally so the cursor is released even if reading the count or an
                // asset insert throws.
                c.Close();
            }
        }

        /// <summary>
        /// Builds a placeholder row whose json is "{}". Its timestamps use the sortable "s" pattern
        /// (yyyy-MM-ddTHH:mm:ss), while its description shows only the short date of updatedAt.
        /// </summary>
        void InsertOldForm(int status, DateTime createdAt, DateTime updatedAt, SQLiteDatabase db)
        {
            var values = new ContentValues();
            values.Put("name", "Old Form");
            values.Put("number", "1");
            values.Put("description", "Last Saved: " + updatedAt.ToShortDateString());
            values.Put("json", "{}");
            values.Put("status", status);
            values.Put("created_at", createdAt.ToString("s"));
            values.Put("updated_at", updatedAt.ToString("s"));
            db.Insert("forms", null, values);
        }

        public static Activity CurrentActivity
        {
            get { return _currentActivity; }
            // Assigning an activity also replaces CurrentContext, so a later Context resolve
            // returns that activity rather than the application.
            set
            {
                _currentActivity = value;
                CurrentContext = value;
            }
        }

        private void initTinyIoc()
        {
            CurrentContext = this;

            TinyIoCContainer.Current.Register<SyraRix.Utils.IntentFilters.INumbersOnly>(new NumbersOnlyInputFilter());
            TinyIoCContainer.Current.Register<SyraRix.Utils.IntentFilters.IDecimalsOnly>(new PositiveDecimalsOnlyInputFilter(2));
            TinyIoCContainer.Current.Register<SyraRix.Utils.IntentFilters.IPersonNameInputFilter>(new PersonNameInputFilter());
            TinyIoCContainer.Current.Register<SyraRix.Utils.IntentFilters.ICharactersAndNumbersOnlyInputFilter>(new CharactersAndNumbersOnlyInputFilter());

            // These three factories read the static fields at resolve time, so each resolve
            // reflects whichever activity is current at that moment.
            TinyIoCContainer.Current.Register<Context>((ioc, parms) => CurrentContext);
            TinyIoCContainer.Current.Register<Activity>((ioc, parms) => CurrentActivity);
            TinyIoCContainer.Current.Register<Intent>((ioc, parms) => CurrentActivity.Intent);

            // Needs CurrentActivity and its Intent extras to be non-null when resolved. The extras
            // are copied into a dictionary for RequestData.
            TinyIoCContainer.Current.Register<IRequestData>((ioc, parms) => new RequestData(CurrentActivity.Intent.Extras.ToDictionary()));

            TinyIoCContainer.Current.Register<ILogger>(System.Logger.i);
            TinyIoCContainer.Current.Register<SyncProcessEx>();

            // Configure mobile
            TinyIoCContainer.Current.Register<AgentInfo>().AsSingleton();
            TinyIoCContainer.Current.Register<IAppPreferences, AppPreferences>().AsSingleton();
            TinyIoCContainer.Current.Register<PDASyncRules>(PDASyncRules.i);
            TinyIoCContainer.Current.Register<NonCashHelper>(NonCashHelper.i);

            //Connection of collect db
            Connection _connSingleton = null;
            var collectDbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "renrelio.db3");
            // The first resolve opens the connection to renrelio.db3 in the personal folder. Later
            // resolves return the cached one, so all repositories and mappers below share it.
            TinyIoCContainer.Current.Register<Connection>((ioc, overloads) =>
                               _connSingleton ?? (_connSingleton = new Connection(collectDbPath, ioc.Resolve<ILogger>(overloads))));

            //CalcDB Updater
            SyncSettings _syncSettingsSingleton = null;
            CalcDBUpdater _uploaderSingleton = null;
            string calcDbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "calculator.db");
            // Same lazy caching as the connection, built once from the preferences singleton.
            TinyIoCContainer.Current.Register<SyncSettings>((ioc, overloads) =>
                               _syncSettingsSingleton ?? (_syncSettingsSingleton = SyncSettings.FactoryCreate(
                                        ioc.Resolve<IAppPreferences>(overloads))));

            TinyIoCContainer.Current.Register<CalcDBUpdater>((ioc, overloads) =>
            {
                if (_uploaderSingleton != null)
                    return _uploaderSingleton;

                var prefs = ioc.Resolve<IAppPreferences>(overloads);
                // The stored CalcDBVersion is read once at construction, and the updater writes
                // new versions back to preferences through the setter lambda.
                return _uploaderSingleton = new CalcDBUpdater(
                    new AutoUpdateWebService(ioc.Resolve<SyncSettings>(overloads), "AndroidCalcDB"),
                    new FileInfo(calcDbPath), prefs.CalcDBVersion, (v) => prefs.CalcDBVersion = v,
                    ioc.Resolve<ILogger>(overloads));
            });

            // Update
            TinyIoCContainer.Current.Register<AppUpdater>((ioc, overloads) =>
            {
                // Unlike the cached factories above, this runs on every resolve, so each call
                // yields a new AppUpdater and rechecks the download folder.
                var appFileName = String.Format("{0}/RenreLio/renrelio_update.apk",
                                                 global::Android.OS.Environment.GetExternalStoragePublicDirectory
                                                 (global::Android.OS.Environment.DirectoryDownloads).Path);


                var direcotherPath = String.Format("{0}/RenreLio",
                                                global::Android.OS.Environment.GetExternalStoragePublicDirectory
                                                (global::Android.OS.Environment.DirectoryDownloads).Path);
                // The RenreLio folder is created before the FileInfo is handed over, so the
                // downloaded file's parent exists.
                if (!Directory.Exists(direcotherPath))
                {
                    Directory.CreateDirectory(direcotherPath);
                }


                ioc.Resolve<IAppPreferences>(overloads);


                // The installed version comes from the package's VersionName. System.Version
                // throws if that name is not a dotted numeric string such as "1.2.3".
                return new AppUpdater(new AutoUpdateWebService(ioc.Resolve<SyncSettings>(overloads), "Android"),
                    new FileInfo(appFileName),
                   new Version(this.PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, 0).VersionName),
                   ioc.Resolve<ILogger>(overloads));
            });

            // TXN_ID comes from the current activity's intent as a nullable int, so it is null
            // when the extra is absent.
            TinyIoCContainer.Current.Register<NewOtherDetailSavable>((ioc, over) => new NewOtherDetailSavable(CurrentActivity.Intent.GetIntExtraNullable("TXN_ID"), ioc.Resolve<CurrentAgentService>(over).CurrentAgentNumber, ioc.Resolve<NonRegularTransactionRepository>(over)));

            TinyIoCContainer.Current.Register<DataRowToAgentMapper>((ioc, overloads) =>
                new DataRowToAgentMapper((Connection)ioc.Resolve<Connection>(overloads)));
            TinyIoCContainer.Current.Register<DataRowToAddressMapper>((ioc, overloads) => 
                new DataRowToAddressMapper((Connection)ioc.Resolve<Connection>(overloads)));
            TinyIoCContainer.Current.Register<DataRowToInsuredDetailsMapper>((ioc, overloads) => 
                new DataRowToInsuredDetailsMapper((Connection)ioc.Resolve<Connection>(overloads)));

            // Each resolve builds fresh address and insured-details mappers, but they all wrap the
            // same shared Connection.
            TinyIoCContainer.Current.Register<DataRowToSearchResultMapper>((ioc, overloads) =>
                new DataRowToSearchResultMapper((Connection)ioc.Resolve<Connection>(overloads),
                    (ILogger)ioc.Resolve<ILogger>(overloads),
                    (DataRowToAddressMapper)ioc.Resolve<DataRowToAddressMapper>(overloads),
                    (DataRowToInsuredDetailsMapper)ioc.Resolve<DataRowToInsuredDetailsMapper>(overloads)));

            TinyIoCContainer.Current.Register<NonRegularTransactionRepository>((ioc, overloads) =>
                    new NonRegularTransactionRepository(ioc.Resolve<Connection>(overloads),
                        ioc.Resolve<ILogger>(overloads)));
            TinyIoCContainer.Current.Register<AgentRepository>((ioc, overloads) =>
                new AgentRepository(ioc.Resolve<Connection>(overloads),
                    ioc.Resolve<DataRowToAgentMapper>(overloads),
                    ioc.Resolve<ILogger>(overloads)));
            TinyIoCContainer.Current.Register<SearchRepository>((ioc, overloads) =>
                new SearchRepository(ioc.Resolve<Connection>(overloads),
                    ioc.Resolve<ILogger>(overloads),
                    ioc.Resolve<DataRowToSearchResultMapper>(overloads)));

            // AsMultiInstance makes every resolve of these interfaces construct a new view model.
            TinyIoCContainer.Current.Register<ILoginViewModel, LoginViewModel>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IMainActivityViewModel, MainActivityViewModel>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ISecretaryPINViewModel, SecretaryPINVM>().AsMultiInstance();
            TinyIoCContainer.Current.Register<SearchActivityViewModel>();
            TinyIoCContainer.Current.Register<ISyncMenuViewModel, SyncMenuViewModel>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ISettingsViewModel, SettingsViewModel>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IChangeAgentViewModel, ChangeAgentViewModel>().AsMultiInstance();
            TinyIoCContainer.Current.Register<OtherBusinessViewModel>();
            TinyIoCContainer.Current.Register<OtherBusinessDetailViewModel>();
            TinyIoCContainer.Current.Register<ResultsViewModel>();
            TinyIoCContainer.Current.Register<ClientInfoViewModel>();
            TinyIoCContainer.Current.Register<RegularCollectionViewModel>();
            TinyIoCContainer.Current.Register<PolicyCollectionViewModel>();
            TinyIoCContainer.Current.Register<VoidTransactionsViewModel>();
            TinyIoCContainer.Current.Register<ReconViewModel>();
            TinyIoCContainer.Current.Register<CollectionsHealthViewModel>();

            // Resolves the repository without the caller's overloads. The repository is registered
            // on the next line, which works because this lambda runs only at resolve time.
            TinyIoCContainer.Current.Register<PelvoFen.Domain.Applications.ESignNumberGeneratorV2>((ioc, o) =>
                new PelvoFen.Domain.Applications.ESignNumberGeneratorV2(
                    ioc.Resolve<PelvoFen.Domain.Applications.IESignNumberRepository>(),
                    1,
                    10,
                    2
                    ));

            TinyIoCContainer.Current.Register<PelvoFen.Domain.Applications.IESignNumberRepository, PreferenceBackedESignNumberRepository>();

            // Returns the application's default shared preferences, obtained from this
            // application, not from the current activity.
            TinyIoCContainer.Current.Register<ISharedPreferences>((ioc, o)
                => Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this));
        }
        
        /// <summary>
        /// The JSON column holds the full text of the named asset. No created_at or updated_at
        /// values are written, unlike InsertOldForm.
        /// </summary>
        void insert(string name, string number, string description, string filename, int status, SQLiteDatabase db)
        {
            var values = new ContentValues();
            values.Put("name", name);
            values.Put("number", number);
            values.Put("description", description);
            values.Put("json", jsonFromAssets(filename));
            values.Put("status", status);
            db.Insert("forms", null, values);
        }

        /// <summary>
        /// Shorthand that always stores status 1.
        /// </summary>
        void insert(string name, string number, string description, string filename, SQLiteDatabase db)
        {
            insert(name, number, description, filename, 1, db);
        }

        string jsonFromAssets(string filename)
        {
            // Assets.Open throws if the file is not packaged in the APK's assets. This would abort
            // InitializeForms partway, leaving the forms inserted before it in the table.
            using (var stream = Assets.Open(filename))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
