using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Adapters;
using SyraRix.Utils;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// New and other business collected since the last sync: a row opens its detail screen, New
    /// opens an empty one, and the list is read again when the detail screen returns.
    /// </summary>
    [Activity(Label = "RenreLio - New and Other Business", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OtherBusinessActivity : BaseActivity<OtherBusinessViewModel>
    {
        ListView _transactionsList;
        NewOtherListAdapter _listAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_other_business);

            // Starts empty. It is filled at the end of OnCreate, after the events are hooked up.
            _listAdapter = new NewOtherListAdapter(this, new List<NonRegularTransaction>());
            _transactionsList = FindViewById<ListView>(Resource.Id.other_business_list);
            _transactionsList.Adapter = _listAdapter;
            // The row position indexes the adapter, which holds the view model's list in its
            // order.
            _transactionsList.ItemClick += (s, e) => this._viewModel.View(_listAdapter.GetItem(e.Position));

            FindViewById<Button>(Resource.Id.other_business_btn_new).Click += (s, e) => this._viewModel.CreateNewOther();

            // Both tapping a row and pressing New reach the detail screen through this event.
            this._viewModel.ReadyToNavigateToDetailsWithID += showDetailActivity;
            this._viewModel.TransactionsChanged += loadTransactions;

            loadTransactions();
        }

        void loadTransactions()
        {
            // Clear followed by AddAll replaces the whole list instead of merging into it.
            _listAdapter.Clear();
            _listAdapter.AddAll(this._viewModel.GetAllNewOther().ToList());
            _listAdapter.NotifyDataSetChanged();
        }

        void showDetailActivity(int? transactionId, CollectionType collectionType)
        {
            var detailIntent = new Intent(this, typeof(OtherBusinessDetailActivity));
            // Without a TXN_ID the detail screen starts a new collection.
            if (transactionId.HasValue)
                detailIntent.PutExtra(IntentConstants.NewOtherDetailNavigator_TXN_ID_INTENT, transactionId.Value);
            // With no collection type the extra is left out.
            if (collectionType != null)
                detailIntent.PutExtra(IntentConstants.EXTRA_COLLECTION_TYPE, collectionType.Code);

            StartActivityForResult(detailIntent, IntentConstants.NewOtherDetailNavigator_RQST_CODE);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Every result code, Canceled included, reaches the view model.
            if (requestCode == IntentConstants.NewOtherDetailNavigator_RQST_CODE)
                this._viewModel.OnDetailsResult();
        }
    }
}
