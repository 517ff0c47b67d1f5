using System;
using System.Linq;
using System.Text;
using Android.Text;
using Java.Lang;
using Java.Util.Regex;

namespace SyraRix.Controls.Filters
{
    /// <summary>
    /// Android input filter that keeps an amount field to digits and at most one period, with a
    /// limited number of digits after it.
    /// </summary>
    public class DecimalDigitsInputFilter : Java.Lang.Object, IInputFilter
    {
        Pattern mPattern;
        private int _digitsAfterZero = 2; // 2Digits by default after point in number 

        public DecimalDigitsInputFilter(int digitsAfterZero)
        {
            _digitsAfterZero = digitsAfterZero;
        }
        public DecimalDigitsInputFilter()
        {
        }

        /// <summary>
        /// Returning null accepts the edit unchanged, while an empty string rejects it. The
        /// candidate text is rebuilt from dest with source spliced in over dstart to dend.
        /// </summary>
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)

        {
            if (InputIsValid(source))
            {
                //Getting the total number and concatenating the character to be added into an inappropriate number format.
                var firstHalfText = Convert.ToString(dest).Substring(0, dstart);
                var centerText = Convert.ToString(source);
                var lastHalfText = Convert.ToString(dest).Substring(dend);
                var totalText = new StringBuilder().Append(firstHalfText).Append(centerText).Append(lastHalfText).ToString();

                //Creating a backup to ensure that there are no more than 1 .'s and 2 digits after .
                Java.Lang.String origText = new Java.Lang.String(totalText);
                var numOfPeriods = origText.Count(f => f == '.');
                if (numOfPeriods == 1)
                {
                    // Counts the characters after the single period. For example "12.345" gives 3,
                    // which is rejected when the limit is 2.
                    var charsAfterPeriod = totalText.Substring(totalText.LastIndexOf(".")).Length - 1;
                    if (charsAfterPeriod > _digitsAfterZero) return new Java.Lang.String("");
                    return null;

                }
                else if (numOfPeriods == 0)
                {
                    return null;
                }
                else
                {
                    // Two or more periods make the whole edit rejected.
                    return new Java.Lang.String(string.Empty);
                }
            }
            return new Java.Lang.String(string.Empty);
        }

        /// <summary>
        /// Control characters are allowed so that deletions and other non-text input still pass. An
        /// empty source is valid because the loop never runs.
        /// </summary>
        private bool InputIsValid(ICharSequence input)
        {
            var valid = true;
            foreach (char c in input)
            {
                valid = char.IsControl(c) || char.IsDigit(c) || c == '.';
                if (!valid) break;
            }
            return valid;
        }
    }
}
