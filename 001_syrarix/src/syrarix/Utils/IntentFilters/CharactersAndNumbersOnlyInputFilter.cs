/*
 * Android input filter that lets an insertion through unchanged only when every inserted character
 * is a letter or digit; otherwise it replaces the whole insertion with an empty string, so pasting
 * "ab-1" adds nothing.
 */
using Android.Text;
using System;

namespace SyraRix.Utils.IntentFilters
{
    public class CharactersAndNumbersOnlyInputFilter : Java.Lang.Object, ICharactersAndNumbersOnlyInputFilter
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (!Java.Lang.Character.IsLetter(source.CharAt(i)) && !Java.Lang.Character.IsDigit(source.CharAt(i)))
                {
                    return new Java.Lang.String("");
                }
            }
            // Returning null keeps the insertion as typed; deletions insert no characters and
            // pass.
            return null;
        }
    }
}
