// Part of the plain stand-in of the Android framework: text views, edit texts and buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private static readonly IInputFilter[] _noFilters = new IInputFilter[0];
        private string _text = "";
        private IInputFilter[] _filters = _noFilters;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (!(attrs is XmlAttributeSet set))
                return;
            if (set.GetInt("maxLength", -1) is int maxLength && maxLength >= 0)
                _filters = new IInputFilter[] { new InputFilterLengthFilter(maxLength) };
            InputType = ParseInputType(set);
            Hint = set.GetString("hint");
            if (set.GetString("text") is string text)
                _text = Filter(text);
            if (set.GetRaw("textSize") is string size)
                TextSize = ResourceTable.ParseDimension(size);
            // A theme attribute reference or a color that fails to parse keeps the current color
            // in this stub, unlike Android, which resolves both from the theme.
            if (set.GetRaw("textColor") is string color && !color.StartsWith("?"))
            {
                try
                {
                    CurrentTextColor = ResourceTable.ParseColor(color);
                }
                catch (Exception)
                {
                }
            }
        }

        // android:inputType names ("number|numberDecimal") and the older android:numeric/digits/capitalize attributes.
        private static InputTypes ParseInputType(XmlAttributeSet set)
        {
            var result = InputTypes.Null;
            foreach (var name in (set.GetRaw("inputType") ?? "").Split('|').Select(n => n.Trim()))
            {
                switch (name)
                {
                    case "text": result |= InputTypes.ClassText; break;
                    case "textCapCharacters": result |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
                    case "textCapWords": result |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
                    case "textCapSentences": result |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
                    case "textMultiLine": result |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
                    case "textEmailAddress": result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                    case "textPersonName": result |= InputTypes.ClassText | InputTypes.TextVariationPersonName; break;
                    case "textPassword": result |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                    case "number": result |= InputTypes.ClassNumber; break;
                    case "numberDecimal": result |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
                    case "numberSigned": result |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
                    case "numberPassword": result |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
                    case "phone": result |= InputTypes.ClassPhone; break;
                    case "date":
                    case "datetime": result |= InputTypes.ClassDatetime; break;
                }
            }
            if (set.GetRaw("numeric") is string numeric)
                result |= InputTypes.ClassNumber | (numeric.Contains("decimal") ? InputTypes.NumberFlagDecimal : 0) | (numeric.Contains("signed") ? InputTypes.NumberFlagSigned : 0);
            if (set.GetRaw("capitalize") == "characters")
                result |= InputTypes.TextFlagCapCharacters;
            return result;
        }

        public virtual string Text
        {
            get => _text;
            set => Replace(0, _text.Length, Filter(value ?? ""));
        }

        public virtual string Hint { get; set; }

        public virtual string Error { get; set; }

        public virtual GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public virtual InputTypes InputType { get; set; }

        public virtual IMovementMethod MovementMethod { get; set; }

        public virtual float TextSize { get; private set; }

        public virtual int TextAppearance { get; private set; }

        public virtual Color CurrentTextColor { get; private set; } = Color.Black;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public virtual void SetFilters(IInputFilter[] filters) => _filters = filters ?? throw new Java.Lang.IllegalArgumentException("filters");

        public virtual IInputFilter[] GetFilters() => _filters;

        /// <summary>
        /// Only the resource id is recorded in this stub, unlike Android, which applies the style's
        /// size, color and typeface.
        /// </summary>
        public virtual void SetTextAppearance(Context context, int resId) => TextAppearance = resId;

        public virtual void SetTextAppearance(int resId) => TextAppearance = resId;

        public virtual void SetTextColor(Color color) => CurrentTextColor = color;

        /// <summary>
        /// Only the default color is kept in this stub, unlike Android, which switches color with
        /// the view's state.
        /// </summary>
        public virtual void SetTextColor(ColorStateList colors) => CurrentTextColor = colors.DefaultColor;

        public virtual void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Android.App.Device.Metrics);

        public virtual void SetText(int resId) => Text = Context.Resources.GetString(resId);

        public virtual void Append(string text) => Edit(_text.Length, _text.Length, text);

        // Text set in code passes the filters with nothing before it, as on Android.
        private string Filter(string text)
        {
            foreach (var filter in _filters)
                if (filter.FilterFormatted(new Java.Lang.String(text), 0, text.Length, new SpannedText(""), 0, 0) is Java.Lang.ICharSequence result)
                    text = result.ToString();
            return text;
        }

        // An edit of the current text: the filters see it against the text it changes.
        internal void Edit(int start, int end, string replacement)
        {
            foreach (var filter in _filters)
                if (filter.FilterFormatted(new Java.Lang.String(replacement), 0, replacement.Length, new SpannedText(_text), start, end) is Java.Lang.ICharSequence result)
                    replacement = result.ToString();
            if (start == end && replacement.Length == 0)
                return;
            Replace(start, end, replacement);
        }

        private void Replace(int start, int end, string replacement)
        {
            var before = end - start;
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(_text, start, before, replacement.Length));
            _text = _text.Substring(0, start) + replacement + _text.Substring(end);
            OnTextChanged(_text, start, before, replacement.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(_text, start, before, replacement.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannedText(_text)));
        }

        protected virtual void OnTextChanged(IEnumerable<char> text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public override string ToString() => base.ToString() + " \"" + _text + "\"";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Focusable = true;
            Clickable = true;
        }

        // The device types here: the field takes focus, each character goes through the keyboard (digits only for number fields,
        // capitals for cap-characters fields), the key listener and the input filters, then into the text; typing clears
        // the field's error, as on Android.
        public void Type(string text, bool replace = true)
        {
            RequestFocus();
            Error = null;
            if (replace && Text.Length > 0)
                Edit(0, Text.Length, "");
            foreach (var c in text ?? "")
            {
                var key = KeyEvent.ForChar(c);
                if (key != Keycode.Unknown && DispatchKey(new KeyEvent(KeyEventActions.Down, key)))
                    continue;
                var typed = Keyboard(c);
                if (typed != null)
                    Edit(Text.Length, Text.Length, typed);
                if (key != Keycode.Unknown)
                    DispatchKey(new KeyEvent(KeyEventActions.Up, key));
            }
        }

        private string Keyboard(char c)
        {
            var kind = InputType & InputTypes.MaskClass;
            if (c == '\n' && (kind != InputTypes.ClassText || (InputType & InputTypes.TextFlagMultiLine) == 0))
                return null;
            if (kind == InputTypes.ClassNumber)
            {
                var allowed = char.IsDigit(c) || c == '.' && (InputType & InputTypes.NumberFlagDecimal) != 0 || c == '-' && (InputType & InputTypes.NumberFlagSigned) != 0;
                return allowed ? c.ToString() : null;
            }
            if (kind == InputTypes.ClassPhone)
                return char.IsDigit(c) || "+-()*#,;. ".IndexOf(c) >= 0 ? c.ToString() : null;
            if (kind == InputTypes.ClassText && (InputType & InputTypes.TextFlagCapCharacters) != 0)
                return char.ToUpperInvariant(c).ToString();
            return c.ToString();
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = !(attrs is XmlAttributeSet set) || set.GetBoolean("clickable", true);
        }
    }

    public interface ICheckable : Android.Runtime.IJavaObject
    {
        bool Checked { get; set; }

        void Toggle();
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        private bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is XmlAttributeSet set)
                _checked = set.GetBoolean("checked", false);
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildCheckedChanged(this);
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        // A click toggles, then the click listener runs.
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // This stub always gives true, unlike Android, which returns what the base click
            // returned.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        // A radio button is checked by a click, never unchecked by one.
        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        private bool _checked;

        public CheckedTextView(Context context) : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet set)
                _checked = set.GetBoolean("checked", false);
        }

        public virtual bool Checked
        {
            get => _checked;
            set => _checked = value;
        }

        public virtual void Toggle() => Checked = !Checked;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is XmlAttributeSet set && set.GetReference("src") is int src && src != 0)
                Drawable = new Android.Graphics.Drawables.ResourceDrawable(src);
        }

        public virtual Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new Android.Graphics.Drawables.BitmapDrawable(Resources, bm);

        public virtual void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) => Drawable = drawable;

        public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : new Android.Graphics.Drawables.ResourceDrawable(resId);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual bool Indeterminate { get; set; } = true;

        public virtual int Max { get; set; } = 100;

        public virtual int Progress { get; set; }
    }

    public class Scroller : Java.Lang.Object
    {
        public Scroller(Context context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    // A toast is recorded on the device's screen when shown.
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
        }

        public virtual string Text { get; private set; }

        public virtual ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };

        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.Resources.GetString(resId), duration);

        public virtual void SetText(string text) => Text = text;

        public virtual void Show() => Android.App.Device.AddToast(Text);

        /// <summary>
        /// This stub does nothing here, so a shown toast stays recorded, unlike Android, which
        /// hides it.
        /// </summary>
        public virtual void Cancel()
        {
        }
    }

    public class DatePicker : FrameLayout
    {
        private DateTime _date = DateTime.Today;

        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual int Year => _date.Year;

        // Months count from 0, as on Android.
        public virtual int Month => _date.Month - 1;

        public virtual int DayOfMonth => _date.Day;

        public virtual DateTime DateTime => _date;

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public virtual void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
            if (date == _date)
                return;
            _date = date;
            DateChanged?.Invoke(this, new DateChangedEventArgs(Year, Month, DayOfMonth));
        }

        public override string ToString() => base.ToString() + " " + _date.ToString("yyyy-MM-dd");

        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }
        }
    }
}
