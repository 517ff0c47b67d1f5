using System;

namespace IxbeRo
{
    /// <summary>
    /// Runs the given action when disposed, so a using block can undo a step on exit. Each call to
    /// Dispose runs the action again. A null action throws only when Dispose is called, not at
    /// construction.
    /// </summary>
    public class SimpleDisposable : IDisposable
    {
        private readonly Action _disposeAction;

        /// <summary>
        /// Constructs new using object with dispose action
        /// </summary>
        /// <param name="disposeAction">Action to perform on dispose method</param>
        public SimpleDisposable(Action disposeAction)
        {
            _disposeAction = disposeAction;
        }

        /// <summary>
        /// Perform on dispose action
        /// </summary>
        public void Dispose()
        {
            _disposeAction();
        }
    }
}
