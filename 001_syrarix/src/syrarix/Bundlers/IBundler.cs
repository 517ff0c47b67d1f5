namespace SyraRix.Bundlers
{
    /// <summary>
    /// For the creation of idempotent activities
    /// </summary>
    public interface IBundler<T> where T : class
    {
        /// <summary>
        /// When an activity is created, the extras intent is *not* available on a screen orientation change
        /// </summary>        
        void Bundle(T options);

        /// <summary>
        /// When an activity is re-created, the options can be retrieved via the bundler so that no state is lost which
        /// is important on screen orientation changes.
        /// </summary>
        T UnBundle();
    }
}
