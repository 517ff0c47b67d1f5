using Android.Widget;

namespace formbuilder.validation
{
	/// <summary>
	/// Fails on empty or whitespace-only text.
	/// </summary>
	public class NotEmptyValidator : IValidator<EditText>
	{
	    public string Message { get; protected set; }

	    public NotEmptyValidator (string errorMessage)
	    {
	        Message = errorMessage;
	    }

        public ValidationResult Validate (EditText value)
	    {
	        if (string.IsNullOrWhiteSpace (value.Text)) {
	            return ValidationResult.INVALID;
	        }
	        
	        return ValidationResult.VALID;
	    }
	}
}
