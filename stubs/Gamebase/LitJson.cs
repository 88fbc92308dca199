// Stand-in for the LitJson copy inside the Toast Gamebase SDK (Toast.Gamebase.LitJson): the mapper, writer and
// wrapper types that src/Toast's part of that copy refers to. ToObject reads through Newtonsoft.Json; dictionaries
// of objects come out as MiniJSON gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Toast.Gamebase.LitJson
{
	public interface IJsonWrapper
	{
	}

	public class JsonWriter
	{
		readonly TextWriter writer;
		public JsonWriter() : this(new StringBuilder()) { }
		public JsonWriter(StringBuilder sb) : this(new StringWriter(sb)) { }
		public JsonWriter(TextWriter writer) { this.writer = writer; }
		public TextWriter TextWriter { get { return writer; } }
		public override string ToString() { return writer.ToString(); }
	}

	public class JsonMapper
	{
		public static T ToObject<T>(string json)
		{
			var t = typeof(T);
			if (t == typeof(object) || t == typeof(Dictionary<string, object>) || t == typeof(IDictionary<string, object>) || t == typeof(List<object>))
				return (T)MiniJSON.Json.Deserialize(json);
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
	}
}
