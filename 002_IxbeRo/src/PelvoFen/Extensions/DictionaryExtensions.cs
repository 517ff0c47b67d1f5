using System;
using System.Collections.Generic;

namespace PelvoFen.Extensions
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Returns defaultValue when the key is missing, null or DBNull. A stored value of another
		/// type makes the cast throw.
		/// </summary>
		public static T Get<T> (this Dictionary<string, Object> @this, string key, T defaultValue) {
			if (@this.ContainsKey (key)) {
				var val = @this [key];
				return (val == null || val == DBNull.Value) ? defaultValue : (T)@this [key];
			}
			return defaultValue;
		}
	}
}
