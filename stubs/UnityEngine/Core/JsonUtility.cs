// Stand-in for the Unity engine (UnityEngine): JsonUtility on Newtonsoft.Json with Unity's rules: public fields
// and [SerializeField] non-public fields of serializable types only (no properties, no dictionaries, no
// UnityEngine.Object references), [Serializable] nested classes, a top-level object (no bare lists), enums as
// numbers, null strings written as "" and null lists as [], lists replaced (not appended) when read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class UnityResolver : DefaultContractResolver
		{
			protected override JsonConverter ResolveContractConverter(Type objectType) => null;

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && !objectType.IsValueType)
					c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
				else if (!objectType.IsValueType)
					c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				c.CreatorParameters.Clear();
				c.OverrideCreator = null;
				c.ExtensionDataGetter = null; c.ExtensionDataSetter = null;
				return c;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				var result = new List<JsonProperty>();
				foreach (var f in UnityFields(type))
				{
					var p = base.CreateProperty(f, MemberSerialization.Fields);
					p.PropertyName = f.Name;
					p.UnderlyingName = f.Name;
					p.Ignored = false; p.Readable = true; p.Writable = true;
					p.Converter = null;
					p.DefaultValueHandling = DefaultValueHandling.Include;
					p.NullValueHandling = NullValueHandling.Include;
					p.ValueProvider = new NullSubstitute(p.ValueProvider, f.FieldType, type);
					result.Add(p);
				}
				return result;
			}
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		// The fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		static FieldInfo[] UnityFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var cached)) return cached;
				const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				var chain = new List<Type>();
				for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
					chain.Insert(0, t);
				var result = new List<FieldInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(Flags))
					{
						if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!Serializable(f.FieldType, 0) || result.Any(x => x.Name == f.Name)) continue;
						result.Add(f);
					}
				return fieldCache[type] = result.ToArray();
			}
		}

		static bool Serializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return depth == 0 && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && Serializable(t.GetGenericArguments()[0], 1);
			if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.Namespace?.StartsWith("System") == true) return false;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// After reading, as Unity does: no null strings, lists, arrays or nested serializable objects.
		static void FillNulls(object obj, int depth)
		{
			if (obj == null || depth > 7) return;
			foreach (var f in UnityFields(obj.GetType()))
			{
				var v = f.GetValue(obj);
				var t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (t.IsClass && t != obj.GetType()) v = NewInstance(t);
					if (v != null) f.SetValue(obj, v);
				}
				if (v is IList list && !t.IsValueType)
				{
					var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					if (!et.IsPrimitive && et != typeof(string) && !et.IsEnum)
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null && et.IsClass) list[i] = NewInstance(et);
							FillNulls(list[i], depth + 1);
						}
				}
				else if (v != null && !(v is string) && t.IsClass) FillNulls(v, depth + 1);
			}
		}
		static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); } catch (Exception) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Unity writes "" for a null string, [] for a null list and a default object for a null class.
		sealed class NullSubstitute : IValueProvider
		{
			readonly IValueProvider inner; readonly Type type, owner;
			public NullSubstitute(IValueProvider inner, Type type, Type owner) { this.inner = inner; this.type = type; this.owner = owner; }
			public void SetValue(object target, object value) => inner.SetValue(target, value);
			public object GetValue(object target)
			{
				var v = inner.GetValue(target);
				if (v != null) return v;
				if (type == typeof(string)) return "";
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
				if (type.IsClass && type != owner)
				{
					try { return Activator.CreateInstance(type, true); } catch (Exception) { return RuntimeHelpers.GetUninitializedObject(type); }
				}
				return null;
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			FloatParseHandling = FloatParseHandling.Double,
			DateParseHandling = DateParseHandling.None,
			MaxDepth = 64,
		};
		static readonly JsonSerializer serializer = JsonSerializer.Create(settings);

		static bool TopLevelOk(Type t) =>
			!(t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || typeof(IEnumerable).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface);

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			// A null object gives "" as in Unity. Unity also throws ArgumentException for engine
			// objects other than MonoBehaviour and ScriptableObject, and this stub has no such
			// check.
			if (obj == null || !TopLevelOk(obj.GetType())) return obj == null ? "" : "{}";
			var sw = new StringWriter();
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
				serializer.Serialize(w, obj);
			return sw.ToString();
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			// Unity tests for an empty string first and returns null, so a null type does not
			// throw there and FromJson<T> of a struct fails on the cast. Here the type is checked
			// first, and an empty string gives a value type's default.
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (!TopLevelOk(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			try
			{
				object result;
				using (var r = new JsonTextReader(new StringReader(json)))
					result = serializer.Deserialize(r, type);
				FillNulls(result, 0);
				return result;
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			// Unity returns at once on an empty string before testing for null, and it throws for
			// engine objects other than MonoBehaviour and ScriptableObject. This stub tests for
			// null first and has no engine-type check.
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrEmpty(json)) return;
			try
			{
				using (var r = new JsonTextReader(new StringReader(json)))
					serializer.Populate(r, objectToOverwrite);
				FillNulls(objectToOverwrite, 0);
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}
	}
}
