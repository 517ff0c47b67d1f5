using System.Collections.Generic;

namespace formbuilder.validation
{
	/**
	 * A composite validator specifies a composition for a collection of validators which will be used to
	 * validate a single field. The composite validator must specify the mechanism for validating the fields 
	 * against it's contained validators.
	 **/

	public abstract class CompositeValidator<T> : IValidator<T> {

		public string Message { get; protected set; }

		#region field

		/// <summary>
		/// Validators run in the order they were added; duplicates are kept and run twice.
		/// </summary>
		protected IList<IValidator<T>> validators = new List<IValidator<T>>();

		#endregion

		#region abstract methods

		public abstract ValidationResult Validate (T value);

		#endregion

		#region public methods

		/// <summary>
		/// Returns this so calls can be chained.
		/// </summary>
		public CompositeValidator<T> Add(IValidator<T> newValidator) {
			this.validators.Add (newValidator);
			return this;
		}

		public CompositeValidator<T> Clear() {
			this.validators.Clear ();
			return this;
		}

		/// <summary>
		/// Removes only the first matching entry if the same validator was added more than once.
		/// </summary>
		public CompositeValidator<T> Remove(IValidator<T> validatorToRemove) {
			this.validators.Remove (validatorToRemove);
			return this;
		}


		#endregion

	}
}
