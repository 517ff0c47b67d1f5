// Part of the plain stand-in of the Android framework: Java.Text formats in the device's US locale.
using System;
using System.Globalization;

namespace Java.Text
{
    public abstract class Format : Java.Lang.Object
    {
    }

    public abstract class DateFormat : Format
    {
        public abstract string Format(Java.Util.Date date);
    }

    // Formats with a fixed .NET pattern (MMM d, yyyy for the medium date).
    internal sealed class PatternDateFormat : DateFormat
    {
        private readonly string _pattern;

        public PatternDateFormat(string pattern)
        {
            _pattern = pattern;
        }

        public override string Format(Java.Util.Date date) => date.ToDateTime().ToString(_pattern, CultureInfo.InvariantCulture);
    }

    public abstract class NumberFormat : Format
    {
        public static NumberFormat CurrencyInstance => new CurrencyFormat();

        public abstract string Format(double number);

        public abstract string Format(long number);

        // Java's currency format for en_US: "$1,234.56", "-$1.00", rounding half to even.
        private sealed class CurrencyFormat : NumberFormat
        {
            public override string Format(double number) => Format((decimal)number);

            public override string Format(long number) => Format((decimal)number);

            private static string Format(decimal number)
            {
                var rounded = Math.Round(number, 2, MidpointRounding.ToEven);
                return (rounded < 0 ? "-" : "") + "$" + Math.Abs(rounded).ToString("#,##0.00", CultureInfo.InvariantCulture);
            }
        }
    }
}
