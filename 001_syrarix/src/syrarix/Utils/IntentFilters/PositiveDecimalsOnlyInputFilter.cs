/*
 * Input filter that caps how many digits may follow the decimal separator, taking the first '.' or
 * ',' already in the field as that separator, and keeps a lone '.' from being the first character
 * of an empty field.
 */
using System;
using Android.Text;

namespace SyraRix.Utils.IntentFilters
{
    public class PositiveDecimalsOnlyInputFilter : Java.Lang.Object, IDecimalsOnly
    {
            public int Digits { get; private set; }

            public PositiveDecimalsOnlyInputFilter(int digits)
            {
                Digits = digits;
            }
            public Java.Lang.ICharSequence FilterFormatted(
                Java.Lang.ICharSequence source, int start, int end,
                ISpanned dest, int dstart, int dend)
            {
                int index = -1;
                int total = dest.Length();
                for (int i = 0; i < dest.Length(); i++)
                {
                    char c = dest.CharAt(i);
                    if (c == '.' || c == ',')
                    {
                        index = i;
                        break;
                    }
                }

                if (index > 0)
                {
                    // Edits that end at or before the separator change the integer part and are
                    // not limited.
                    if (dend <= index)
                        return null;
                    // total - index counts the separator plus the fraction digits. With Digits =
                    // 2, "12.3" gives 2 and accepts one more digit, while "12.34" gives 3 and
                    // rejects further input after the separator.
                    if (total - index > Digits)
                        return new Java.Lang.String("");
                }
                else if (dest.Length() == 0 && end - start == 1)
                {
                    if (source.CharAt(0).Equals('.'))
                    { 
                        return new Java.Lang.String("");
                    }
                }
                return null;
            }
        }
}
