/*
 * Integer entry control built on TextControl: Configure reads optional "min" and "max" bounds from
 * JSON, and SetupForm turns them into validators registered on the text box, with a range message
 * worded from whichever bounds are set. Unset bounds stay at int.MinValue or int.MaxValue, which
 * RangeMessage treats as open ends. The keyboard is switched to numeric input once the view is
 * inflated.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using formbuilder.validation;
using syrarix.controls;
using SyraRix.validation;
using System.Json;

namespace formbuilder.controls
{
    public class Number : TextControl
    {
        public int Minimum { get; protected set; }

        public int Maximum { get; protected set; }

        public Number(Context context, IAttributeSet attrs)
            : base(context, attrs) {

        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            TextBox.InputType = Android.Text.InputTypes.ClassNumber;
        }

        private string RangeMessage
        {
            get
            {
                // Example: with "min" absent and "max" 100 the message is "must be less than 100";
                // with min 1 and max 10 it is "must be between 1 and 10".
                if (Minimum == int.MinValue)
                {
                    if (Maximum == int.MaxValue)
                        return "";
                    return "must be less than " + Maximum;
                }
                else
                {
                    if (Maximum == int.MaxValue)
                        return "must be at least " + Minimum;
                    return "must be between " + Minimum + " and " + Maximum;
                }
            }
        }

        public override void SetupForm()
        {
            form.Clear();
            // Required fields must be non-empty and in range; optional ones pass when empty or
            // when in range.
            if (Required)
            {
                form.Add(TextBox, new AndCompositeValidator<EditText>()
                    .Add(new NotEmptyValidator("cannot be empty"))
                    .Add(new RangeValidator(Minimum, Maximum, RangeMessage)));
            }
            else
            {
                form.Add(TextBox, new OrCompositeValidator<EditText>()
                    .Add(new IsEmptyValidator("may be empty"))
                    .Add(new RangeValidator(Minimum, Maximum, RangeMessage)));
            }
        }

        public override void Configure(JsonValue json)
        {
            Minimum = json.Get("min", int.MinValue);
            Maximum = json.Get("max", int.MaxValue);
            base.Configure(json);
        }
    }
}
