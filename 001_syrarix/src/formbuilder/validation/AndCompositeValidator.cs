namespace formbuilder.validation
{
	/// <summary>
	/// Passes only when every contained validator passes; stops at the first failure.
	/// </summary>
	public class AndCompositeValidator<T> : CompositeValidator<T>
	{
		#region implemented abstract members of CompositeValidator

		/// <summary>
		/// With no validators added this returns VALID.
		/// </summary>
		public override ValidationResult Validate (T value)
		{
			ValidationResult result = ValidationResult.VALID;
			foreach (IValidator<T> validator in this.validators)
			{
				ValidationResult validationResult = validator.Validate (value);
				if (validationResult != ValidationResult.VALID)
				{
					// Message is taken from the failing validator, so it reflects only the first
					// failure in add order.
					this.Message = validator.Message;
					return validationResult;
				}
			}

			return result;
		}


		#endregion
	}
}
