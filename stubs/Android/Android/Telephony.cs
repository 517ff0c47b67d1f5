// Part of the plain stand-in of the Android framework: Android.Telephony.PhoneNumberUtils (North American numbering).
using System.Linq;

namespace Android.Telephony
{
    public class PhoneNumberUtils : Java.Lang.Object
    {
        // "7875551234" reads "787-555-1234" and "17875551234" reads "1-787-555-1234"; other numbers stay as given.
        public static string FormatNumber(string source)
        {
            if (source == null)
                return null;
            if (source.Any(c => !char.IsDigit(c) && c != '-' && c != ' ' && c != '(' && c != ')' && c != '.'))
                return source;
            var digits = new string(source.Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && digits[0] == '1')
                return "1-" + digits.Substring(1, 3) + "-" + digits.Substring(4, 3) + "-" + digits.Substring(7);
            if (digits.Length == 10)
                return digits.Substring(0, 3) + "-" + digits.Substring(3, 3) + "-" + digits.Substring(6);
            if (digits.Length == 7)
                return digits.Substring(0, 3) + "-" + digits.Substring(3);
            return source;
        }
    }
}
