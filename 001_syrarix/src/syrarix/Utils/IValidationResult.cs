namespace SyraRix.Utils
{
    public interface IValidationResult
    {
        /// <summary>
        /// Result says whether validation passed; Message describes the outcome.
        /// </summary>
        bool Result { get; }
        string Message { get; }
    }
}
