using System.Collections.Generic;
using formbuilder.validation;

namespace formbuilder
{
    public interface IFragmentValidationResultProvider
    {
        /// <summary>
        /// Validation results collected from the form's fragments, each carrying a title.
        /// </summary>
        List<ValidationResultWithTitle> GetFragmentsValidationResults();
    }
}
