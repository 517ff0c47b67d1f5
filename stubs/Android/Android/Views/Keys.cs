// Part of the plain stand-in of the Android framework: key codes and key events.
namespace Android.Views
{
    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        Enter = 66,
        Del = 67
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

        // The key a typed character comes from, or Unknown.
        internal static Keycode ForChar(char c)
        {
            if (c >= '0' && c <= '9')
                return Keycode.Num0 + (c - '0');
            if (c == '\n')
                return Keycode.Enter;
            return Keycode.Unknown;
        }
    }
}
