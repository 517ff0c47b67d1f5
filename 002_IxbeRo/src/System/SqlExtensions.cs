using System;
using System.Data;
using System.Collections.Generic;

namespace System
{
	public static class SqlExtensions
	{
		/// <summary>
		/// Reads every remaining row into memory, one dictionary per row keyed by column name.
		/// Duplicate column names throw on Add.
		/// </summary>
		public static Dictionary<String, Object> [] ToDictionaries (this IDataReader rdr) {
			var n = new List<Dictionary<string, object>> ();
			while (rdr.Read ()) {
				var dict = new Dictionary<String, Object> ();
				for (int i = 0; i < rdr.FieldCount; i++) {
					// DBNull values are stored as they are, not turned into null.
					dict.Add (rdr.GetName (i), rdr [i]);
				}
				n.Add (dict);
			}
			return n.ToArray ();
		}
	}
}
