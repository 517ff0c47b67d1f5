// Stand-in for Android.Widget of Xamarin.Android.
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public virtual string Text { get; set; } = "";
    }
}
