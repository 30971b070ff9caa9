// Stand-in for the MiniJSON helper that the DeltaDNA SDK ships: real JSON reading and writing, handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace DeltaDNA.MiniJSON
{
	/// <summary>
	/// Objects read as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long,
	/// other numbers as double. Text that is not JSON reads as null.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Dictionaries become objects and other collections arrays; values of any other type are
		/// written as their text.
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float)
			{
				// A NaN or infinite value makes Utf8JsonWriter throw ArgumentException here (and
				// in the double case below), whereas MiniJSON writes the number's text unquoted.
				writer.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				writer.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}
