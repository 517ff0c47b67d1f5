// Part of the plain stand-in of the Android framework: Android.Text (input filters, input types, text change events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    public interface IEditable : ISpanned
    {
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        // Null accepts source[start..end) in place of dest[dstart..dend); anything else replaces it.
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int _max;

        public InputFilterLengthFilter(int max)
        {
            _max = max;
        }

        public virtual int Max => _max;

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = _max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
                return new Java.Lang.String("");
            if (keep >= end - start)
                return null;
            keep += start;
            if (char.IsHighSurrogate(source.CharAt(keep - 1)))
            {
                keep--;
                if (keep == start)
                    return new Java.Lang.String("");
            }
            return new Java.Lang.String(source.ToString().Substring(start, keep - start));
        }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPersonName = 96,
        TextVariationPassword = 128,
        NumberVariationPassword = 16,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
        MaskClass = 15
    }

    // Text handed to filters and watchers: a plain character sequence.
    internal sealed class SpannedText : Java.Lang.Object, IEditable
    {
        private readonly string _text;

        public SpannedText(string text)
        {
            _text = text ?? "";
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text;
    }

    public class TextUtils : Java.Lang.Object
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    public class Html : Java.Lang.Object
    {
        // The text of the markup, line breaks kept and tags dropped.
        public static ISpanned FromHtml(string source)
        {
            // Styling and links are lost here, while Android keeps them as spans on the text.
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return new SpannedText(System.Net.WebUtility.HtmlDecode(text));
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}

namespace Android.Text.Format
{
    public class DateFormat : Java.Lang.Object
    {
        // The device's locale is US English: "Jan 5, 2020".
        public static Java.Text.DateFormat GetMediumDateFormat(Android.Content.Context context) => new Java.Text.PatternDateFormat("MMM d, yyyy");

        public static Java.Text.DateFormat GetDateFormat(Android.Content.Context context) => new Java.Text.PatternDateFormat("M/d/yyyy");
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>
    /// Does nothing here; on Android it lets a text view scroll its content.
    /// </summary>
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
