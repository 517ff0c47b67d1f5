using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Adapters;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Lists a page's pending and uploaded collections and voids the selected pending ones.
    /// </summary>
    [Activity(Label = "RenreLio - Void Transactions", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VoidTransactionsActivity : BaseActivity<VoidTransactionsViewModel>
    {
        /// <summary>
        /// These ids tie ShowDialog calls to the cases in OnCreateDialog and must stay distinct.
        /// </summary>
        public const int DIALOG_PROCEED_WITH_VOID = 1;
        public const int DIALOG_VOID_FAILED = 2;
        public const int DIALOG_VOID_SUCCESS = 3;

        ListView _pendingList;
        ListView _uploadedList;
        Button _nonCashButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.VoidTransactions);

            _pendingList = FindViewById<ListView>(Resource.Id.void_transactions_pending);
            _uploadedList = FindViewById<ListView>(Resource.Id.void_transactions_uploaded);
            _nonCashButton = FindViewById<Button>(Resource.Id.void_transactions_non_cash);

            FindViewById<TextView>(Resource.Id.void_transactions_page).Text = string.Format("{0}", _viewModel.AgentPage.PageNumber);
            FindViewById<TextView>(Resource.Id.void_transactions_agent).Text = string.Format("{0}", _viewModel.AgentPage.AgentNumber);

            subscribeToViewModelEvents();
            setupButtons();

            // The lists are loaded by the view model's startup actions, now that the events are
            // wired.
            while (_viewModel.StartupActions.Count > 0)
            {
                // Count is checked on every pass, so an action queued by another action also runs
                // here. The queue always ends empty.
                _viewModel.StartupActions.Dequeue().Invoke();
            }
        }

        void subscribeToViewModelEvents()
        {
            _viewModel.UpdateUI += () =>
            {
                // The view model refreshes its data first, so both lists bind to the new state.
                _viewModel.UpdateViewModel();
                bindPendingList();
                bindUploadedList();
            };

            // Only the pending list is rebound here, since it is the only list with selections.
            _viewModel.UpdatePendingList += bindPendingList;

            _viewModel.ShowNoTransactionPresentMessage += () =>
                Toast.MakeText(this, "There are no pending collections to void.", ToastLength.Short).Show();

            _viewModel.ShowNoTransactionSelectedMessage += () =>
                Toast.MakeText(this, "Select at least one pending collection to void.", ToastLength.Short).Show();

            _viewModel.ConfirmWithUser += () => ShowDialog(DIALOG_PROCEED_WITH_VOID);

            _viewModel.ShowResultMessage += (success) => ShowDialog(success ? DIALOG_VOID_SUCCESS : DIALOG_VOID_FAILED);

            _viewModel.ShowNonCashDetails += showNonCashDetails;
        }

        void setupButtons()
        {
            FindViewById<Button>(Resource.Id.void_transactions_select_all).Click += (s, e) => _viewModel.SelectAllPendingTransactions();
            FindViewById<Button>(Resource.Id.void_transactions_unselect_all).Click += (s, e) => _viewModel.UnSelectAllPendingTransactions();
            FindViewById<Button>(Resource.Id.void_transactions_void).Click += (s, e) => _viewModel.SetupForVoiding();
            _nonCashButton.Click += (s, e) => _viewModel.ShowNonCash();
        }

        void bindPendingList()
        {
            // Pending rows are selectable; each toggle is reported by index to
            // transactionWasSelected.
            _pendingList.Adapter = new TransactionListAdapter(
                this,
                Resource.Layout.transaction_list_item,
                Resource.Id.txtPol,
                _viewModel.PendingTransactionsForPage,
                transactionWasSelected,
                true);
            // A new adapter can change what is selected, so the non-cash button is re-evaluated
            // after every rebind.
            updateNonCashButton();
        }

        void bindUploadedList()
        {
            // Uploaded collections can only be looked at.
            _uploadedList.Adapter = new TransactionListAdapter(
                this,
                Resource.Layout.transaction_list_item,
                Resource.Id.txtPol,
                _viewModel.UploadedTransactionsForPage,
                null,
                false);
        }

        void transactionWasSelected(int index, bool selected)
        {
            _viewModel.TransactionWasSelected(index, selected);
            updateNonCashButton();
        }

        void updateNonCashButton()
        {
            // The button is enabled only while the view model reports exactly one eligible
            // selection.
            _nonCashButton.Enabled = _viewModel.OnlyOneEligibleTransactionSelected;
        }

        void showNonCashDetails(int index)
        {
            // The index must refer to PendingTransactionsForPage, the same list the pending
            // adapter shows.
            var transaction = _viewModel.PendingTransactionsForPage[index];
            // Options that are null, have no type, or have type None are skipped. If all three are
            // skipped, the message is empty.
            var lines = new[] { transaction.NonCashOption1, transaction.NonCashOption2, transaction.NonCashOption3 }
                .Where(o => o != null && o.Type != null && o.Type != NonCashOptionType.None)
                .Select(o => string.Format("{0} #{1}: {2}", o.Type, o.IDNumber, o.Amount));

            // This dialog is built fresh on every call, unlike the ones from OnCreateDialog, so it
            // always shows the current options.
            new AlertDialog.Builder(this)
                .SetTitle("Non-Cash Options")
                .SetMessage(string.Join("\n", lines.ToArray()))
                .SetNeutralButton("Ok", (s, e) => { })
                .Show();
        }

        /// <summary>
        /// The Activity calls this only on the first ShowDialog for each id and reuses the dialog
        /// afterwards.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            Dialog dialog = null;

            var builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DIALOG_PROCEED_WITH_VOID:
                    builder.SetMessage("Void the selected collections?");
                    builder.SetCancelable(false);
                    // No leaves the selection as it was.
                    builder.SetNegativeButton("No", (s, e) => { });
                    // The outcome comes back through ShowResultMessage as the success or failure
                    // dialog.
                    builder.SetPositiveButton("Yes", (s, e) => _viewModel.VoidTransactions());
                    dialog = builder.Create();
                    break;

                case DIALOG_VOID_FAILED:
                    builder.SetMessage("Sorry, could not void the collections. Please report to IT.");
                    builder.SetCancelable(false);
                    // After a failure the screen stays open with the same lists and selections.
                    builder.SetNeutralButton("Ok", (s, e) => { });
                    dialog = builder.Create();
                    break;

                case DIALOG_VOID_SUCCESS:
                    // The page's collection screen reloads its policies when it hears Ok.
                    builder.SetMessage("The selected collections were voided.");
                    builder.SetCancelable(false);
                    builder.SetNeutralButton("Ok", (s, e) =>
                    {
                        SetResult(Result.Ok);
                        Finish();
                    });
                    dialog = builder.Create();
                    break;
            }

            return dialog;
        }
    }
}
