/*
 * Input filter admitting only digits: null keeps the inserted text, while an empty string drops
 * the whole insertion if any character is not a digit, so pasting "12a" inserts nothing.
 */
using Android.Text;
using System;

namespace SyraRix.Utils.IntentFilters
{
    public class NumbersOnlyInputFilter : Java.Lang.Object, INumbersOnly
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (!Java.Lang.Character.IsDigit(source.CharAt(i)))
                {
                    return new Java.Lang.String("");
                }
            }
            return null;
        }
    }
}
