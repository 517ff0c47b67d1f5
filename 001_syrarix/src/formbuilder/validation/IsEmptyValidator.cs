using Android.Widget;

namespace formbuilder.validation
{
		/// <summary>
		/// Passes only when the text is empty or whitespace, the reverse of NotEmptyValidator.
		/// </summary>
		public class IsEmptyValidator : IValidator<EditText>
		{
		    public string Message { get; protected set; }

		    public IsEmptyValidator(string errorMessage)
		    {
		        Message = errorMessage;
		    }

		    public ValidationResult Validate(EditText value)
		    {
		        if (!string.IsNullOrWhiteSpace (value.Text)) {
		            return ValidationResult.INVALID;
		        }

		        return ValidationResult.VALID;

		    }
		}

}
