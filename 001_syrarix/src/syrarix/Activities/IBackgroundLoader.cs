#region using


#endregion

namespace SyraRix.Activities
{
    #region interface

    /// <summary>
    ///     Custom AsyncTaskLoaders
    /// </summary>
    /// <typeparam name="T">List of items</typeparam>
    public interface IBackgroundLoader<T> where T : class
    {
        /// <summary>
        ///     Called when data will be loaded
        /// </summary>
        void OnDataWillLoad();

        /// <summary>
        ///     Called when done loading the data
        /// </summary>
        void OnDataDidLoad();

        /// <summary>
        ///     Performs the loading logic in a background thread
        /// </summary>
        /// <returns>the loaded items</returns>
        T Load();

        /// <summary>
        ///     Cancels the run on the loader
        /// </summary>
        void Cancel();

        /// <summary>
        ///     Performs any cleanup if this item has been cancelled
        /// </summary>
        /// <param name="oldData"></param>
        void Cleanup(T oldData);
    }

    #endregion
}
