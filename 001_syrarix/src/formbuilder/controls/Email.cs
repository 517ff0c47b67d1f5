/*
 * Adds email-format validation to a text control, with rules that depend on whether the field is
 * required.
 */
using Android.Content;
using Android.Util;
using formbuilder.validation;
using syrarix.controls;

namespace formbuilder.controls
{
    public class Email : TextControl
    {
        private const string VALID_EMAIL_REGEX = "^([\\w\\.\\-\\+]+)@([\\w\\-]+)((\\.(\\w){2,})+)$";

        public Email(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void SetupForm()
        {
            // Clearing first keeps repeated calls from stacking validators.
            form.Clear();
            if (Required)
            {
                form.Add(this.TextBox, new AndCompositeValidator<Android.Widget.EditText>()
                         .Add(new NotEmptyValidator("cannot be empty"))
                         .Add(new RegexValidator(VALID_EMAIL_REGEX, "must be a valid email address")));
            }
            else
            {
                // An optional field passes when blank, but any text entered must still match the
                // email pattern; a required one needs both non-empty text and a match.
                form.Add(this.TextBox, new OrCompositeValidator<Android.Widget.EditText>()
                         .Add(new IsEmptyValidator("may be empty"))
                         .Add(new RegexValidator(VALID_EMAIL_REGEX, "must be a valid email address")));
            }
        }
    }
}
