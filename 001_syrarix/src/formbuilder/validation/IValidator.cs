namespace formbuilder.validation
{
    public interface IValidator<T>
    {
        /// <summary>
        /// Checks one value and returns VALID or INVALID; Message describes the rule.
        /// </summary>
        ValidationResult Validate(T value);
        string Message { get; }
    }
}
