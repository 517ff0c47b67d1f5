using System;
using SyraRix.Utils;

namespace SyraRix.Activities
{
	public class SimpleBackgroundLoader<T>: IBackgroundLoader<T> where T:class
	{
		public SimpleBackgroundLoader(Func<T> load, Action<T> cleanup = null)
		{
			_load = load;
			_cleanup = cleanup;
		}

		public void OnDataWillLoad() { }
		public void OnDataDidLoad() { }
		public T Load() { return _load.Invoke(); }
		public void Cancel() { }
		/// <summary>
		/// Cleanup does nothing when no cleanup action was given.
		/// </summary>
		public void Cleanup(T oldData) { _cleanup.RaiseIfNotNull(oldData); }

		private readonly Func<T> _load;
		private readonly Action<T> _cleanup;
	}
}
