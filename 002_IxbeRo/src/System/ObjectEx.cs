using System;
using System.Linq;

namespace System
{
	public static class ObjectEx
	{
		/// <summary>
		/// A straight cast, so a wrong type throws InvalidCastException.
		/// </summary>
		public static T As<T> (this object o) {
			return (T)o;
		}

		/// <summary>
		/// Matches with Equals, so boxed values compare by value.
		/// </summary>
		public static bool In (this object @this, params object[] items) {
			return items.Contains (@this);
		}
	}
}
