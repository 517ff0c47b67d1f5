/*
 * Numeric text field for a social security number whose rules depend on Required. A Required field
 * must pass the length check with 9, while an optional one may also be left empty.
 */
using System.Json;
using Android.Content;
using Android.Util;
using Android.Text;
using Android.Widget;
using formbuilder.validation;
using syrarix.controls;

namespace formbuilder.controls
{
	public class SocialSecurity : TextControl
	{
		public SocialSecurity(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			// ClassNumber brings up a numeric keyboard, so only digits are expected in the box.
			TextBox.InputType = InputTypes.ClassNumber;
		}

		public override void SetupForm()
		{
			// The form starts empty so each call sets up the TextBox rules afresh and does not add
			// to earlier ones.
			form.Clear();
			if (Required)
			{
				var lenVal = new LengthValidator(9, "9 digit social security number expected");
				form.Add(TextBox, lenVal);
			}
			else
			{
				// The empty check and the 9-length check are grouped under an
				// OrCompositeValidator, which is the only validator registered for the optional
				// field.
				var or = new OrCompositeValidator<EditText>();
				var emptyVal = new IsEmptyValidator("Must be empty");
				var lenVal = new LengthValidator(9, "9 digit social security number expected");
				or.Add(emptyVal);
				or.Add(lenVal);
				form.Add(TextBox, or);
			}
		}
	}
}
