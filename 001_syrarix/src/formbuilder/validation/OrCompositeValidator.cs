using System.Collections.Generic;

namespace formbuilder.validation
{
	/// <summary>
	/// Passes as soon as any contained validator passes; with no validators it returns INVALID.
	/// </summary>
	class OrCompositeValidator<T> : CompositeValidator<T>
	{
		#region implemented abstract members of CompositeValidator

		public override ValidationResult Validate (T value)
		{
			var messages = new List<string>();

			foreach (var validator in this.validators)
			{
				ValidationResult validationResult = validator.Validate (value);
				if (validationResult == ValidationResult.VALID)
				{
					return validationResult;
				}
				messages.Add (validator.Message);
			}

			// Failure messages are joined in add order, e.g. "too short, or not a number".
			this.Message = string.Join (", or ", messages);

			return ValidationResult.INVALID;
		}

		#endregion
	}
}
