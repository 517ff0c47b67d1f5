namespace TinyIoC
{
    #region Public API

    /// <summary>
    /// Resolution settings for named registrations
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// AttemptUnnamedResolution means a failed named lookup falls back to the unnamed
        /// registration of the same type. Fail means the lookup fails instead.
        /// </summary>
        AttemptUnnamedResolution,
        Fail,
    }

    /// <summary>
    /// Resolution settings for unregistered types
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve type, even if the type isn't registered.
        /// 
        /// Registered types/options will always take precedence.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail,

        /// <summary>
        /// Attempt to resolve unregistered type if requested type is generic
        /// and either registered type is generic or non-generic but
        /// registered either with null or same generic parameters as requested.
        /// </summary>
        GenericsOnly
    }

    #endregion
}
