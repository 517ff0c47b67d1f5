/*
 * Rounds decimals up to cents and formats currency through Java's NumberFormat for the default
 * locale; decimal and float are formatted as double, and int as long.
 */
namespace SyraRix.extensions
{
    public static class CurrencyEx
    {
        public static decimal Ceiling(this decimal stringInput)
        {
            // Rounds up to two places: 12.341 becomes 1234.1, then 1235, then 12.35. Negatives
            // round toward zero, so -12.341 gives -12.34.
            stringInput *= 100;
            stringInput = System.Math.Ceiling(stringInput);
            stringInput /= 100;

            return stringInput;
        }

        public static string FormatCurrency(this double number)
        {
            return Java.Text.NumberFormat.CurrencyInstance.Format(number);
        }

        public static string FormatCurrency(this decimal number)
        {
            return Java.Text.NumberFormat.CurrencyInstance.Format((double)number);
        }

        public static string FormatCurrency(this float number)
        {
            return Java.Text.NumberFormat.CurrencyInstance.Format((double)number);
        }

        public static string FormatCurrency(this int number)
        {
            return Java.Text.NumberFormat.CurrencyInstance.Format((long)number);
        }
    }
}
