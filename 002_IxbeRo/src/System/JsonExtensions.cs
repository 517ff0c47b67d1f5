using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace System
{
	public static class JsonExtensions
	{
		/// <summary>
		/// Reads a Version from an object holding Major, Minor, Build and Revision fields; all four
		/// must be present or the int casts throw.
		/// </summary>
		class VersionJsonConverter : JsonConverter
		{
			public override bool CanConvert (Type objectType)
			{
				if (objectType == typeof (Version))
					return true;
				return false;
			}

			public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var jo = JToken.ReadFrom (reader);
				return new Version ((int)jo ["Major"], (int)jo ["Minor"], (int)jo ["Build"], (int)jo ["Revision"]);
			}

			/// <summary>
			/// Writes the Version as a single value, not the four-field object that ReadJson
			/// expects back.
			/// </summary>
			public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteValue (value);
			}
		}

		public static String ToJson (this object obj) {
			return JsonConvert.SerializeObject (obj);
		}

		/// <summary>
		/// Only deserialization gets the Version converter; ToJson uses the default serializer
		/// settings.
		/// </summary>
		public static T FromJson<T> (this String json) {
			return JsonConvert.DeserializeObject<T> (json, new VersionJsonConverter ());
		}
	}
}
