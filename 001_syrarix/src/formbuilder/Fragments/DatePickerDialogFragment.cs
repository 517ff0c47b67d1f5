using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using DateTime = System.DateTime;

namespace formbuilder.Fragments 
{
    public class DatePickerDialogFragment : Android.Support.V4.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        const string DAY = "day";
        const string MONTH = "month";
        const string YEAR = "year";

        bool setHasBeenClicked = false;

        DatePickerDialog.IOnDateSetListener listener;

        public void SetOnDateSetListener (DatePickerDialog.IOnDateSetListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// A null date opens the picker at 1 January 1970.
        /// </summary>
        public static DatePickerDialogFragment From(DateTime? date)
        {
            var fragment = new DatePickerDialogFragment();
            date = date ?? new DateTime(1970, 1, 1);
            var args = new Bundle();
            args.PutInt(DAY, date.Value.Day);
            // The date picker takes zero-based months, so December is stored as 11.
            args.PutInt(MONTH, date.Value.Month - 1);
            args.PutInt(YEAR, date.Value.Year);
            fragment.Arguments = args;
            return fragment;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Values are read back from Arguments so the dialog is rebuilt with the same date
            // after recreation.
            return new DatePickerDialog(Activity, this, Arguments.GetInt(YEAR), Arguments.GetInt(MONTH), Arguments.GetInt(DAY));
        }

        public void OnDateSet(DatePicker picker, int year, int month, int day)
        {
            if (listener != null) 
            {
                listener.OnDateSet (picker, year, month, day);
                // The back stack is popped only when a listener received the date.
                FragmentManager.PopBackStack ();
            }
            setHasBeenClicked = false;
        }

        public void OnClick(object source, DialogClickEventArgs args)
        {
            setHasBeenClicked = true;
        }

    }
}
