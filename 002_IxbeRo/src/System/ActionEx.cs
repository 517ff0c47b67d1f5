using System;

namespace System
{

	public static class ActionEx
	{
		/// <summary>
		/// Each overload invokes the delegate only when it is non-null, so callers can raise
		/// optional callbacks without their own null check.
		/// </summary>
		public static void RaiseIfNotNull (this Action a) {
			if (a != null)
				a ();
		}

		public static void RaiseIfNotNull<T> (this Action<T> a, T t) {
			if (a != null)
				a (t);
		}

		public static void RaiseIfNotNull<T, T2> (this Action<T, T2> a, T t, T2 t2) {
			if (a != null)
				a (t, t2);
		}

		public static void RaiseIfNotNull<T, T2, T3> (this Action<T, T2, T3> a, T t, T2 t2, T3 t3) {
			if (a != null)
				a (t, t2, t3);
		}
	}
}
