using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Graphics;


namespace SyraRix
{
    public class MyProgressDialog:Dialog
    {
        /// <summary>
        /// Uses the platform dialog theme. The window background is made transparent in Show.
        /// </summary>
        public MyProgressDialog(Context context) : base(context, global::Android.Resource.Style.ThemeDialog)
        {

        }

        public static MyProgressDialog Show(Context context, string title, string message)
        {
            return Show(context, title, message, false);
        }

        public static MyProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            // Defaults to not cancelable and no cancel listener.
            return Show(context, title, message, indeterminate, false, null);
        }

        public static MyProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            return Show(context, title, message, indeterminate, cancelable, null);
        }

        public static MyProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
        {
            MyProgressDialog dialog = new MyProgressDialog(context);
            dialog.Window.SetBackgroundDrawableResource(global::Android.Resource.Color.Transparent);
            dialog.SetCancelable(cancelable);
            dialog.SetOnCancelListener(cancelListener);
            LinearLayout layour = (LinearLayout)dialog.LayoutInflater.Inflate(Resource.Layout.dialog_progress, (ViewGroup)dialog.FindViewById(Resource.Id.progressDialogId));
            TextView msg = layour.FindViewById<TextView>(Resource.Id.progressMessage);
            // The title argument is the text placed in the progress message view.
            msg.Text = title;
            msg.SetTextColor(Color.Black);
            // Wrap-content sizing keeps the dialog only as large as its inflated layout.
            dialog.AddContentView(layour, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

            // The dialog is already showing when returned; the caller is responsible for
            // dismissing it.
            dialog.Show();

            return dialog;
        }
    }
}
