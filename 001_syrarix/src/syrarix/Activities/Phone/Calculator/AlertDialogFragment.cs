using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SyraRix.Activities.Phone.Calculator
{
    public class AlertDialogFragment : DialogFragment
    {
        /// <summary>
        /// The view is kept in a static field, not in arguments, so it is shared by all instances
        /// and lost if the process is recreated. The last call wins.
        /// </summary>
        public static AlertDialogFragment NewInstance(View view)
        {
            AlertDialogFragment alertDialogFragment = new AlertDialogFragment();

            mView = view;

            return alertDialogFragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetView(mView);
            return builder.Create();
        }

        static View mView;
    }
}
