/*
 * Phone number control: the text box takes numeric input, and SetupForm registers a ten-digit
 * length check, which an optional field can also pass by being left empty.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using formbuilder.validation;
using syrarix.controls;
using System.Json;

namespace formbuilder.controls
{
    public class PhoneNumber : TextControl
    {

        public PhoneNumber(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {

        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            TextBox.InputType = Android.Text.InputTypes.ClassNumber;
        }

        public override void SetupForm()
        {
            form.Clear();
            // A required field gets only the length check, so it cannot be empty; the optional
            // branch puts the same check in an Or composite with an empty test.
            if (Required)
                form.Add(TextBox, new LengthValidator(10, "10 digit phone number expected"));
            else
                form.Add(TextBox, new OrCompositeValidator<EditText>()
                    .Add(new IsEmptyValidator("Must be empty"))
                    .Add(new LengthValidator(10, "10 digit phone number expected")));

        }
    }
}
