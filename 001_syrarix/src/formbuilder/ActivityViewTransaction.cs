using Android.App;
using Android.Content;

namespace formbuilder
{
    /// <summary>
    /// The one activity result in flight for a form control: the tag of the control that started
    /// the activity, and the result once it is back.
    /// </summary>
    public class ActivityViewTransaction
    {
        public static readonly ActivityViewTransaction i = new ActivityViewTransaction();

        public string Tag { get; set; }

        public ActivityResult Result { get; set; }
    }

    public class ActivityResult
    {
        public ActivityResult(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; private set; }

        public Result ResultCode { get; private set; }

        public Intent Data { get; private set; }
    }
}
