using System;
using Android.Widget;
using formbuilder.validation;

namespace SyraRix.validation
{
    /// <summary>
    /// Checks that a numeric field lies within inclusive bounds.
    /// </summary>
    public class RangeValidator : IValidator<EditText>
    {
        private readonly string message;

        private double min, max;

        public RangeValidator(double min, double max, string message)
        {
            this.min = min;
            this.max = max;
            this.message = message;
        }

        public ValidationResult Validate(EditText value)
        {
            var s = value.Text;

            // Empty input counts as 0, so it passes only when the range includes 0. With min 1 and
            // max 10, an empty field is invalid.
            if (string.IsNullOrEmpty(s))
            {
                s = "0";
            }

            // Text that double.Parse rejects under the current culture is reported invalid instead
            // of throwing.
            try
            {
                var v = double.Parse(s);
                return (v >= min && v <= max ? ValidationResult.VALID : ValidationResult.INVALID);
            }
            catch (Exception)
            {
                return ValidationResult.INVALID;
            }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
