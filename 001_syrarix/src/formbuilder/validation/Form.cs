using System.Collections.Generic;

namespace formbuilder.validation
{
	public class Form<T>
	{
		public delegate void DisplayErrorDelegate (T field, IValidator<T> validator);

		/// <summary>
		/// Keyed by field, so each field holds one validator; adding the same field twice throws
		/// from Dictionary.Add.
		/// </summary>
		private Dictionary<T, IValidator<T>> validatedFields = new Dictionary<T, IValidator<T>>();

		public void Add(T field, IValidator<T> validator) {
			this.validatedFields.Add (field, validator);
		}

		/// <summary>
		/// Every field is checked even after a failure, so errorDisplay is called once for each
		/// failing field, not just the first.
		/// </summary>
		public ValidationResult validate(DisplayErrorDelegate errorDisplay = null)
		{
			ValidationResult overallResult = ValidationResult.VALID;
			foreach (var kvPair in validatedFields) {
				if (kvPair.Value.Validate (kvPair.Key) != ValidationResult.VALID) {
		    		overallResult = ValidationResult.INVALID;
					// A null errorDisplay only computes the overall result.
					if (errorDisplay != null) {
						errorDisplay (kvPair.Key, kvPair.Value);
					}
				}
			}
			return overallResult;
		}

		public void Clear() {
			this.validatedFields.Clear ();
		}
	}
}
