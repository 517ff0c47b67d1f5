using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using PelvoFen.Domain.Applications;
using TinyIoC;

namespace formbuilder.Fragments
{
    /// <summary>
    /// Review screen: lists each section's validation result, jumps back to a section on tap, and
    /// completes the form with an e-sign number.
    /// </summary>
    public class FormReviewFragment : Android.Support.V4.App.ListFragment
    {
        private Button completeButton;
        const string ARG_ALREADY_COMPLETE = "already_complete";
        const string ARG_ESIGN = "esign_number";

        /// <summary>
        /// State lives in Arguments rather than fields so it survives fragment recreation;
        /// Arguments must be non-null, which From guarantees.
        /// </summary>
        private bool AlreadyComplete
        {
            get => Arguments.GetBoolean(ARG_ALREADY_COMPLETE);
            set => Arguments.PutBoolean(ARG_ALREADY_COMPLETE, value);
        }

        private string ESignNumber
        {
            get => Arguments.GetString(ARG_ESIGN);
            set => Arguments.PutString(ARG_ESIGN, value);
        }

        /// <summary>
        /// Arguments is assigned first in the initializer because the property setters that follow
        /// write into it.
        /// </summary>
        public static FormReviewFragment From(bool alreadyCompleted, string eSignNumber) => new FormReviewFragment
        {
            Arguments = new Bundle(),
            AlreadyComplete = alreadyCompleted,
            ESignNumber = eSignNumber
        };

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.FormReviewView, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            completeButton = view.FindViewById<Button>(Resource.Id.FINISH_BUTTON);
            // A completed form only shows its existing number; the finish button is hidden and
            // never wired.
            if (AlreadyComplete)
            {
                completeButton.Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.ESIGN_NUMBER).Text = ESignNumber;
            }
            else {
                completeButton.Click += OnCompleteClicked;
                view.FindViewById(Resource.Id.ALREADY_COMPLETED_CONTAINER).Visibility = ViewStates.Gone; 
            }
        }

        private void OnCompleteClicked(object sender, EventArgs e)
        {
            // Without a stored number a new one is generated and must be confirmed; with one,
            // completion reuses it.
            if (string.IsNullOrEmpty(ESignNumber))
            {
                ShowESignDialog();
            }
            else
            {
                Activity.As<FormBuilderActivity>().Complete(ESignNumber);
            }
        }

        void OnCollectClicked(object sender, EventArgs e)
        {
            Activity.As<FormBuilderActivity>().Complete(ESignNumber);
        }

        void ShowESignDialog() {
            // The number is generated before the dialog shows, so cancelling discards it and a
            // retry asks the generator again.
            string eSignNumber = newEsignNumber();
            new AlertDialog.Builder(Activity)
                .SetTitle("E-Sign Number")
                .SetMessage($"The E-Sign number for this application is: \n{eSignNumber}")
                .SetPositiveButton(global::Android.Resource.String.Ok, (s, e) => OnESignConfirmed(eSignNumber))
                .SetNegativeButton(global::Android.Resource.String.Cancel, (s, e) => { })
                .Show();
        }

        string newEsignNumber() => TinyIoCContainer.Current.Resolve<ESignNumberGeneratorV2>().Next();

        void OnESignConfirmed(string eSignNumber) {
            Activity.As<FormBuilderActivity>().Complete(eSignNumber);
        }

        public override void OnActivityCreated(Bundle p0)
        {
            base.OnActivityCreated(p0);
            // Runs here rather than in OnCreate so Activity is attached and completeButton was
            // already found in OnViewCreated.
            DisplayValidationResults(Activity.As<IFragmentValidationResultProvider>().GetFragmentsValidationResults());
        }

        /// <summary>
        /// The list is changed in place; when already complete every result is forced true so the
        /// button state matches.
        /// </summary>
        public void DisplayValidationResults(System.Collections.Generic.List<ValidationResultWithTitle> validationResults) {
            if (AlreadyComplete)
            {
                validationResults.ForEach(x => x.Result = true);
            }
            ListAdapter = new FormReviewAdapter(Activity, validationResults);
            // All() is true for an empty list, so no sections enables the button.
            if (validationResults.All(x => x.Result))
            {
                completeButton.Enabled = true;
                var value = new TypedValue();
                // Text appearance is applied only if the theme resolves the attribute; otherwise
                // the button keeps its current style.
                if (Activity.Theme.ResolveAttribute(global::Android.Resource.Attribute.TextAppearanceMediumInverse, value, true))
                {
                    completeButton.SetTextAppearance(Activity, value.Data);
                }
            }
            else {
                completeButton.Enabled = false;
                var value = new TypedValue();
                if (Activity.Theme.ResolveAttribute(global::Android.Resource.Attribute.TextAppearanceMedium, value, true))
                {
                    completeButton.SetTextAppearance(Activity, value.Data);
                }
            }
        }

        public override void OnListItemClick(ListView list, View view, int position, long id)
        {
            base.OnListItemClick(list, view, position, id);
            // The list position is passed as the page index, so adapter order must match page
            // order.
            Activity.As<FormBuilderActivity>().JumpToPage(position);
        }
    }
}
