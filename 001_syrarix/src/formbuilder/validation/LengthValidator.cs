using Android.Widget;

namespace formbuilder.validation
{
	/// <summary>
	/// Requires the text to have exactly the expected number of characters.
	/// </summary>
	public class LengthValidator : IValidator<EditText>
	{
		private readonly int _expectedlength;

		public LengthValidator(int expectedlength, string errorMessage)
		{
			_expectedlength = expectedlength;
			Message = errorMessage;
		}

		public string Message { get; protected set; }

		#region public methods

		public ValidationResult Validate(EditText value)
		{
			// Whitespace-only text always fails, even when its length matches; spaces count toward
			// the length otherwise.
			if (string.IsNullOrWhiteSpace (value.Text) || value.Text.Length != _expectedlength) {
				return ValidationResult.INVALID;
			} 
		
			return ValidationResult.VALID;
		}

		#endregion
	}
}
