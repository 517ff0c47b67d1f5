using System;
using System.Globalization;
using IxbeRo.Database;

namespace IxbeRo.Mappers
{
	/// <summary>
	/// Base of the mappers that turn database rows into domain objects.
	/// </summary>
	public abstract class IMapper<TIn, TOut>
	{
		public abstract Connection Connection { get; }

		public abstract TOut MapFrom(TIn item);

		/// <summary>
		/// Converts a cell to T: Connection.GetData hands every cell over as text, so numbers, dates
		/// and the "0"/"1" flags are parsed; DBNull and empty text give default(T).
		/// </summary>
		protected T ValidateValueFromDbAndAssign<T>(object value)
		{
			if (value == null || value == DBNull.Value)
				return default(T);
			if (value is T)
				return (T)value;

			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			var text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			if (text.Length == 0)
				return default(T);
			if (type == typeof(bool))
				return (T)(object)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
			if (type == typeof(DateTime))
				return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture);
			return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
