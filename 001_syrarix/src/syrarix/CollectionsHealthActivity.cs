using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using formbuilder.repositories;
using SyraRix.Activities.Phone;
using SyraRix.Adapters;
using SyraRix.Utils;
using SyraRix.ViewModels;
using IxbeRo.Domain;

namespace SyraRix
{
    [Activity(Label = "RenreLio - Collection Check", Theme = "@style/DefalutTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CollectionsHealthActivity : SyraRix.Activities.Phone.BaseActivity<CollectionsHealthViewModel>
    {
        public static readonly string RESULT_CODE = "result_code";

        public const int REDIRECT_TO_LOGIN = 0;
        public const int PROCEED_WITH_SYNC = 1;

        ListView orphanCollListView;

        bool _allowProceeding;
        bool _orphanNewBusinessCollectionsExistedAtStart;

        NewOtherListAdapter _listAdapter;

        /// <summary>
        /// True when at least one new-business payment has no matching signed application; this
        /// reruns the full content-provider query.
        /// </summary>
        bool orphanNewBusinessCollectionsExist()
        {
            return orphanNewBusinessCollections().Count > 0;
        }

        /// <summary>
        /// Returns new-business payments done so far whose Application value matches no "esign"
        /// value among form rows with status 3. Every payment starts as unmatched and is marked
        /// once a matching row is found.
        /// </summary>
        List<NonRegularTransaction> orphanNewBusinessCollections()
        {
            var newBizWithEAppMap = new Dictionary<NonRegularTransaction, bool>();

            // Dictionary.Add throws if the repository returns the same transaction key twice.
            _viewModel.NewBizRepo.GetNonRegularTransactionsDoneSoFar().Where(x => x.IsNewBusiness).ToList().ForEach(x =>
                newBizWithEAppMap.Add(x, false)
            );

            // The selection "status=?" is bound to "3" through the arguments array, so
            // string.Format leaves it unchanged.
            var cursor = this.ContentResolver.Query(
                formbuilder.repositories.FormProvider.Constants.CONTENT_URI,
                new []{ "_id", "esign" },
                string.Format("status=?", new object[]{}), 
                new[] { 3.ToString() },
                "_id"
            );

            while (cursor.MoveToNext())
            {
                var fieldESign = cursor.GetColumnIndex("esign");
                string eAppESign = cursor.GetString(fieldESign);
                // Only the first payment with this Application value is marked. A second payment
                // sharing the value stays in the result.
                var foundNewBizTxn = newBizWithEAppMap.Keys.Where(x => x.Application == eAppESign).FirstOrDefault();
                if (foundNewBizTxn != null)
                {
                    newBizWithEAppMap[foundNewBizTxn] = true;
                }
            }

            // The cursor is closed only on this path, so an exception in the loop leaves it open.
            cursor.Close();

            return newBizWithEAppMap.Where(x => x.Value == false).Select(x => x.Key).ToList();
        }

        void showDetailActivity(NonRegularTransaction nonRegularTransaction)
        {
            // make intent to show detail
            var newBizDetailIntent = new Android.Content.Intent(this, typeof(OtherBusinessDetailActivity));
            // The detail screen finds the payment by this "TXN_ID" extra.
            newBizDetailIntent.PutExtra("TXN_ID", nonRegularTransaction.TransactionID);
            // OnStart runs again when the detail screen returns, which rebuilds the list with
            // fresh data.
            StartActivityForResult(newBizDetailIntent, IntentConstants.NewOtherDetailNavigator_RQST_CODE);
        }

        void setupListview(List<NonRegularTransaction> orphanNewBizCollections)
        {
            _listAdapter.Clear();
            _listAdapter.AddAll(orphanNewBizCollections);
            _listAdapter.NotifyDataSetChanged();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CollectionsHealthView);

            orphanCollListView = this.FindViewById<ListView>(Resource.Id.lvCollectionsHealth);

            // This is captured once, before any detail screen is opened. OnStart uses it to tell
            // "everything was fixed here" apart from "nothing was wrong".
            _orphanNewBusinessCollectionsExistedAtStart = orphanNewBusinessCollectionsExist();

            _listAdapter = new NewOtherListAdapter(this, new List<NonRegularTransaction>());
            orphanCollListView.Adapter = _listAdapter;
            orphanCollListView.ItemClick += (s, e) => {
                var nonRegularTxn = _listAdapter.GetItem(e.Position);
                showDetailActivity(nonRegularTxn);
            };
        }

        void setupView(List<NonRegularTransaction> orphanNewBizCollections)
        {
            // Proceeding is allowed only when the list is empty.
            _allowProceeding = orphanNewBizCollections.Count == 0;
            setupListview(orphanNewBizCollections);

            if (_allowProceeding)
            {
                FindViewById(Resource.Id.llNoCollectionsToView).Visibility = Android.Views.ViewStates.Visible;
                FindViewById(Resource.Id.rlSkipPin).Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                FindViewById(Resource.Id.rlSkipPin).Visibility = Android.Views.ViewStates.Visible;
                FindViewById(Resource.Id.llNoCollectionsToView).Visibility = Android.Views.ViewStates.Gone;
            }

            // The exit button always asks the caller to proceed with sync, whether or not the list
            // is empty.
            FindViewById<Button>(Resource.Id.btnCollectionsHealthExit).Click += (s, e) => setResultAndFinish(proceedWithSync: true);
        }

        void setResultAndFinish(bool proceedWithSync)
        {
            var resultIntent = new Android.Content.Intent();
            // The caller reads RESULT_CODE. The result is Ok either way, so this extra alone says
            // login or sync.
            resultIntent.PutExtra(RESULT_CODE, proceedWithSync ? PROCEED_WITH_SYNC : REDIRECT_TO_LOGIN);
            SetResult(Result.Ok, resultIntent);
            Finish();
        }

        protected override void OnStart()
        {
            base.OnStart();
            var orphanNewBizCollections = orphanNewBusinessCollections();
            // If payments lacked signed applications at creation and all are now resolved, the
            // activity closes and sends the agent to login instead of syncing. If there were none
            // from the start, the empty view is shown and the exit button leads to sync.
            if (_orphanNewBusinessCollectionsExistedAtStart && orphanNewBizCollections.Count == 0)
            {
                setResultAndFinish(proceedWithSync: false);
            }
            else
            {
                setupView(orphanNewBizCollections);
            }
        }
    }
}
