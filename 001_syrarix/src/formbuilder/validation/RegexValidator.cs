using System.Text.RegularExpressions;
using Android.Widget;

namespace formbuilder.validation
{
	public class RegexValidator : IValidator<EditText>
	{
		private string regex;

		public RegexValidator(string regexPattern, string errorMessage)
		{
			this.regex = regexPattern;
		    Message = errorMessage;
		}

	    public string Message { get; protected set; }

	    public ValidationResult Validate(EditText value)
		{
			// Match succeeds on a match anywhere in the text unless the pattern is anchored with ^
			// and $.
			if (!Regex.Match(value.Text, regex).Success)
			{
				return ValidationResult.INVALID;
			}
			return ValidationResult.VALID;
		}
	}
}
