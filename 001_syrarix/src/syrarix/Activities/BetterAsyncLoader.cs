using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.OS;
using Android.Util;
using ICancellationSignal = Android.Support.V4.OS.ICancellationSignal;
using OperationCanceledException = Android.Support.V4.OS.OperationCanceledException;
using SyraRix.Utils;


namespace SyraRix.Activities
{
	/// <summary>
	/// This is an implementation of Android's AsyncTaskLoader. What makes it better is
	/// it makes use of interfaces to specify how the loading of background processes
	/// and cleanup of old data are to be handled, such that the implementation details
	/// are encupsulated in the interfaces, and this attends to the boilerplate shared by
	/// all implementations of AsyncTaskLoaders.
	/// 
	/// This class also encapsulates cancellation and resetting, which are things that 
	/// are easily messed up/forgotten when implementing one's own AsyncTaskLoader.
	/// </summary>
	public class BetterAsyncLoader<T> : AsyncTaskLoader where T : class
	{
		public BetterAsyncLoader(Context context, IBackgroundLoader<T> backgroundLoader)
				: base(context)
		{
			_backgroundLoader = backgroundLoader;
		}

		/// <summary>
		/// The lock makes the cancel check and OnDataWillLoad atomic with respect to Cancel, so a
		/// cancel cannot land between them. OnDataDidLoad runs even when Load throws.
		/// </summary>
		public override Java.Lang.Object LoadInBackground()
		{
			lock (_threadLock)
			{
				if (IsLoadInBackgroundCanceled)
					throw new OperationCanceledException();

				_backgroundLoader.OnDataWillLoad();
			}

			try {
				return _backgroundLoader.Load().Wrap();
			}
			finally {
				lock (_threadLock)
				{
					_backgroundLoader.OnDataDidLoad();
				}
			}
		}

		public override void CancelLoadInBackground()
		{
			base.CancelLoadInBackground();
			lock (_threadLock)
			{
				_backgroundLoader.Cancel();
			}
		}

		/// <summary>
		/// A result that comes after a reset is cleaned up and dropped. Otherwise the earlier data
		/// is cleaned up only once the new data has been handed on, and never when it is the same
		/// object.
		/// </summary>
		public override void DeliverResult(Java.Lang.Object data)
		{
			if (IsReset)
			{
				if (data != null)
					_backgroundLoader.Cleanup(data.Unwrap<T>());

				return;
			}

			var oldData = _data;
			_data = data.Unwrap<T>();

			if (IsStarted)
				base.DeliverResult(data);

			if (oldData != null && oldData != _data)
				_backgroundLoader.Cleanup(oldData);
		}

		/// <summary>
		/// Cached data is delivered at once, and a load is started only when the content changed or
		/// nothing is cached.
		/// </summary>
		protected override void OnStartLoading()
		{
			if (_data != null)
				DeliverResult(_data.Wrap());

			if (TakeContentChanged() || _data == null)
				ForceLoad();
		}

		protected override void OnStopLoading()
		{
			CancelLoad();
		}

		public override void OnCanceled(Java.Lang.Object data)
		{
			if (data != null)
				_backgroundLoader.Cleanup(data.Unwrap<T>());
		}

		/// <summary>
		/// Stops any running load before cleaning up, so the cleanup is not lost to a load that is
		/// still going on.
		/// </summary>
		protected override void OnReset()
		{
			base.OnReset();
			OnStopLoading();

			if (_data != null)
				_backgroundLoader.Cleanup(_data);

			_data = default(T);
		}

		private readonly IBackgroundLoader<T> _backgroundLoader;
		private T _data;
		private readonly Object _threadLock = new Object();
	}
}
