using System;

namespace System
{
	public static class DisposableEx
	{
		/// <summary>
		/// Disposes d after f returns or throws, and passes back f's result.
		/// </summary>
		public static R GetDispose<D, R> (this D d, Func<D, R> f) where D : IDisposable
		{
			using (var disp = d)
				return f (d);
		}

		/// <summary>
		/// Same as GetDispose for work that returns nothing; d is disposed even if a throws.
		/// </summary>
		public static void DoDispose<D> (this D d, Action<D> a) where D : IDisposable
		{
			using (var disp = d)
				a (d);
		}
	}
}
