// Stand-in for MiniJSON (Calvin Rien, public domain), on Newtonsoft.Json: Deserialize gives Dictionary<string, object>,
// List<object>, long, double, bool, string or null (null for input that does not parse); Serialize writes
// dictionaries, lists, strings, numbers, bools and null, and any other value as its ToString() string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					if (!reader.Read()) return null;
					var value = ReadValue(reader);
					// Text after the first value makes the result null here, whereas MiniJSON
					// returns the first value and ignores the rest.
					return reader.Read() ? null : value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonTextReader reader)
		{
			while (reader.TokenType == JsonToken.Comment) reader.Read();
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					var dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						if (reader.TokenType == JsonToken.Comment) continue;
						var key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
					return dict;
				case JsonToken.StartArray:
					var list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						if (reader.TokenType == JsonToken.Comment) continue;
						list.Add(ReadValue(reader));
					}
					return list;
				case JsonToken.Integer:
					if (reader.Value is long l) return l;
					// An integer too large for a long comes back as a double here, whereas
					// MiniJSON returns 0 for any number without a '.' that does not fit a long.
					return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.Float:
					return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.String:
				case JsonToken.Boolean:
					return reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}

		public static string Serialize(object obj)
		{
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw) { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii, Formatting = Formatting.None })
			{
				WriteValue(writer, obj);
			}
			return sw.ToString();
		}

		static void WriteValue(JsonTextWriter writer, object value)
		{
			switch (value)
			{
				case null: writer.WriteNull(); return;
				case string s: writer.WriteValue(s); return;
				case bool b: writer.WriteValue(b); return;
				case char c: writer.WriteValue(c.ToString()); return;
				case IDictionary dict:
					writer.WriteStartObject();
					foreach (DictionaryEntry e in dict)
					{
						writer.WritePropertyName(e.Key.ToString());
						WriteValue(writer, e.Value);
					}
					writer.WriteEndObject();
					return;
				case IList list:
					writer.WriteStartArray();
					foreach (var item in list) WriteValue(writer, item);
					writer.WriteEndArray();
					return;
				case float f: writer.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); return;
				case int _: case uint _: case long _: case sbyte _: case byte _: case short _: case ushort _: case ulong _:
					writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); return;
				case double _: case decimal _:
					writer.WriteRawValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture)); return;
				default: writer.WriteValue(value.ToString()); return;
			}
		}
	}
}
