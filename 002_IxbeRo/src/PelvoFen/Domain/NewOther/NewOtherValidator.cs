using IxbeRo.Domain;

namespace PelvoFen.Domain.NewOther
{
    public class NewOtherValidator
    {
        /// <summary>
        /// Empty result type; it carries no data yet.
        /// </summary>
        public class NewOtherValidationResult 
        {

        }
    }
}
