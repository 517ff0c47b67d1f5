using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Bundlers;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Changes the pay day of every policy of a page; after a save the new pay day goes back to the
    /// caller as a page-wide ClientInfoResult.
    /// </summary>
    [Activity(Label = "RenreLio - Page Pay Day", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UpdatePagePayDayActivity : BaseActivity<UpdatePagePayDayViewModel>
    {
        public const int DIALOG_SAVE_NEEDED = 1;
        public const int DIALOG_SAVE_FAILED = 2;
        public const int DIALOG_SAVE_SUCCESS = 3;

        int _origPayDay;
        readonly ControlModelMapper _mapper = new ControlModelMapper();

        /// <summary>
        /// The baseline is fixed in OnCreate, so changing the pay day and changing it back counts
        /// as no change for both Back and Save.
        /// </summary>
        bool PayDayHasChanged { get { return _origPayDay != _viewModel.ClientInfo.PayDay; } }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.UpdatePagePayDay);

            SetupViewModelEvents();

            FindViewById<TextView>(Resource.Id.page_pay_day_insured_name).Text = _viewModel.ClientInfo.InsuredDetails.FullName;
            FindViewById<TextView>(Resource.Id.page_pay_day_page_number).Text = string.Format("{0}", _viewModel.ClientInfo.PageNumber);
            FindViewById<TextView>(Resource.Id.page_pay_day_agent).Text = string.Format("{0}", _viewModel.ClientInfo.AgentNumber);

            var builder = new MappedControlBuilder(this, _mapper);
            // The spinner reads and writes the pay day as text. Every entry in PayDayOptions must
            // parse with int.Parse, or selecting it throws FormatException.
            builder.AddSpinner(
                Resource.Id.page_pay_day_selector,
                CreateSpinnerArrayAdapter(_viewModel.PayDayOptions, Resource.Layout.PayDayCustomDropdown),
                () => _viewModel.ClientInfo.PayDay.ToString(),
                v => _viewModel.ClientInfo.PayDay = int.Parse(v),
                () => true);

            // The baseline is read after the spinner is wired but before MapFromModelAll fills the
            // controls, so it holds the pay day the screen opened with.
            _origPayDay = _viewModel.ClientInfo.PayDay;
            Log.Info("renrelio", "Current Page Pay Day = " + _origPayDay);
            _mapper.MapFromModelAll();
        }

        void SetupViewModelEvents()
        {
            _viewModel.ReadyToClose += () =>
            {
                // This close returns Ok with no data, unlike SetIntentAndClose, which bundles a
                // ClientInfoResult.
                SetResult(Result.Ok);
                Finish();
            };

            _viewModel.ShowSaveNeededDialog += () => ShowDialog(DIALOG_SAVE_NEEDED);

            _viewModel.ShowDialogAfterSave += (success) => ShowDialog(success ? DIALOG_SAVE_SUCCESS : DIALOG_SAVE_FAILED);
        }

        /// <summary>
        /// With an unsaved pay day change, Back asks through the view model instead of leaving.
        /// </summary>
        public override void OnBackPressed()
        {
            if (PayDayHasChanged)
                _viewModel.ShowSaveNeeded();
            else
                base.OnBackPressed();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.savemenu, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_save:
                    if (PayDayHasChanged)
                        _viewModel.SavePayDay();
                    else
                        Toast.MakeText(this, "Page Pay Day has not been changed. Nothing to save.", ToastLength.Long).Show();
                    // The item counts as handled even when there was nothing to save and only the
                    // toast was shown.
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The Activity calls this only the first time each id is shown and reuses that dialog
        /// afterwards, so each message is read from the view model once.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            Dialog dialog = null;

            var builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DIALOG_SAVE_NEEDED:
                    builder.SetMessage(_viewModel.SaveQuestion);
                    builder.SetCancelable(false);
                    // No drops the unsaved pay day and leaves without setting a result.
                    builder.SetNegativeButton("No", (s, e) => Finish());
                    // Yes saves, and the outcome comes back through ShowDialogAfterSave as the
                    // success or failure dialog.
                    builder.SetPositiveButton("Yes", (s, e) => _viewModel.SavePayDay());
                    dialog = builder.Create();
                    break;

                case DIALOG_SAVE_FAILED:
                    builder.SetMessage(_viewModel.SaveFailedMessage);
                    builder.SetCancelable(false);
                    // Ok only dismisses. The change is still pending, so Save can be tried again
                    // and Back asks again.
                    builder.SetNeutralButton("Ok", (s, e) => { });
                    dialog = builder.Create();
                    break;

                case DIALOG_SAVE_SUCCESS:
                    builder.SetMessage(_viewModel.SaveSuccessMessage);
                    builder.SetCancelable(false);
                    builder.SetNeutralButton("Ok", (s, e) =>
                    {
                        // The managed dialog is discarded before the activity finishes, so the
                        // Activity no longer keeps it.
                        RemoveDialog(DIALOG_SAVE_SUCCESS);
                        SetIntentAndClose();
                    });
                    dialog = builder.Create();
                    break;
            }

            return dialog;
        }

        /// <summary>
        /// The result says the whole page changed, so the caller updates every policy's pay day.
        /// </summary>
        void SetIntentAndClose()
        {
            var refreshResults = new Intent();
            // The final true is the page-wide flag the caller reads; PayDay is the newly saved
            // value.
            var clientInfoResult = new ClientInfoResult(_viewModel.ClientInfo.PolicyNumber, _viewModel.ClientInfo.PolicyPlan, _viewModel.ClientInfo.PayDay, true);
            new ClientInfoResultBundler(refreshResults).Bundle(clientInfoResult);

            SetResult(Result.Ok, refreshResults);
            Finish();
        }
    }
}
