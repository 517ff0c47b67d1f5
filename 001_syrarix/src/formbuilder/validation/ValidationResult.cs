namespace formbuilder.validation
{
    public enum ValidationResult
    {
        /// <summary>
        /// Two-state outcome of a validation.
        /// </summary>
        VALID, INVALID
    }
}
