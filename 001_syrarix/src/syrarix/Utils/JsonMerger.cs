using System;
using System.Json;
using System.Collections.Generic;

namespace SyraRix.Utils
{
	/// <summary>
	/// Merges deeply only at the top level: object keys from right overwrite left, arrays are
	/// joined, and scalars take right.
	/// </summary>
	public class JsonMerger
	{
		public JsonValue Merge(JsonValue left, JsonValue right)
		{
			// Mixing types, such as an object with an array, throws instead of guessing.
			if (left.JsonType != right.JsonType)
			{
				throw new ArgumentException("left and right sides of merge must be of the same type");
			}

			switch (left.JsonType)
			{
				case JsonType.Array:
					return Merge(left as JsonArray, right as JsonArray);
				case JsonType.Object:
					return Merge(left as JsonObject, right as JsonObject);
				default:
					return right;
			}
		}

		JsonObject Merge(JsonObject left, JsonObject right)
		{
			// Copies left so neither input is changed; a nested object under the same key is
			// replaced, not merged.
			var merged = new JsonObject(left);

			foreach (KeyValuePair<string, JsonValue> entry in right)
				merged[entry.Key] = entry.Value;

			return merged;
		}

		JsonArray Merge(JsonArray left, JsonArray right)
		{
			var merged = new JsonArray((IEnumerable<JsonValue>)left);
			merged.AddRange((IEnumerable<JsonValue>)right);
			return merged;
		}
	}
}
