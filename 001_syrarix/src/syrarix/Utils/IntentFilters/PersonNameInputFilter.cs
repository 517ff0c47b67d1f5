/*
 * Input filter for names that accepts an insertion only if all its characters are letters,
 * apostrophes or Java whitespace, so "O'Neil Jr" passes while "Ann-Marie" is dropped entirely for
 * its hyphen.
 */
using Android.Text;
using System;

namespace SyraRix.Utils.IntentFilters
{
    public class PersonNameInputFilter : Java.Lang.Object, IPersonNameInputFilter
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (!Java.Lang.Character.IsLetter(source.CharAt(i)) && source.CharAt(i) != '\'' && !Java.Lang.Character.IsSpace(source.CharAt(i)))
                {
                    return new Java.Lang.String("");
                }
            }
            return null;
        }
    }
}
