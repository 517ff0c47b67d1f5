// Stand-in for Android.Views of Xamarin.Android.
namespace Android.Views
{
    public enum Keycode
    {
        Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        Enter = 66
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public Keycode KeyCode { get; }

        public KeyEventActions Action { get; }
    }

    public class View : Java.Lang.Object
    {
    }
}
