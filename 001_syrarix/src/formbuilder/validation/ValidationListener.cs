namespace formbuilder.validation
{
    public interface ValidationListener<T>
    {
        /// <summary>
        /// Called with the value after it is validated.
        /// </summary>
        void OnValid(T value);
        void OnInvalid(T value);
    }
}
