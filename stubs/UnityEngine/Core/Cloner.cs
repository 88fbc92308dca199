// Stand-in for the Unity engine (UnityEngine): the deep copy behind Object.Instantiate. A GameObject is copied
// with its children and components; every instance field is copied by reflection (from the class up to the
// engine core bases); references to objects inside the copied tree are re-pointed to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);

		internal static FieldInfo[] CopyableFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && !IsCore(t); t = t.BaseType) list.AddRange(t.GetFields(Fields));
				return fieldCache[type] = list.ToArray();
			}
		}

		// Unity's serializer never leaves a serialized field of a [Serializable] class, list, array or string null;
		// the fields of such a class neither (its base classes' too), nor an element of an array or list of one:
		// a fixed-size array keeps its length, each element made.
		internal static void InitSerializedDefaults(object target, int depth)
		{
			// Nesting deeper than level 4 is left untouched in this stub; Unity's serializer goes
			// down to ten levels.
			if (depth > 4) return;
			foreach (var f in CopyableFields(target.GetType()))
			{
				if (!IsSerialized(f)) continue;
				var ft = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					else if (IsSerializableClass(ft)) value = Activator.CreateInstance(ft, true);
					if (value != null) f.SetValue(target, value);
				}
				if (value is IList list)
				{
					if (IsSerializableClass(ElementType(ft)) && !list.IsReadOnly)
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null) list[i] = Activator.CreateInstance(ElementType(ft), true);
							InitSerializedDefaults(list[i], depth + 1);
						}
				}
				else if (value != null && !(value is Object) && IsSerializableClass(value.GetType())) InitSerializedDefaults(value, depth + 1);
			}
		}

		// The element type of a serialized array or List<T>, else null.
		internal static Type ElementType(Type t) =>
			t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		internal static bool IsSerializableClass(Type t) =>
			t != null && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		static bool IsSerializableStruct(Type t) =>
			t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(Object).Assembly
			&& t.Namespace?.StartsWith("System") != true;

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObjectInternal;
			if (srcGo == null)
			{
				var copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component src, Component dst)>();
			var copyRoot = CopyTree(srcGo, map, pairs);
			copyRoot.name = srcGo.name + "(Clone)";
			foreach (var (src, dst) in pairs)
				foreach (var f in CopyableFields(src.GetType()))
				{
					// A field of the game's own class that Unity doesn't serialize keeps the copy's initial value.
					if (!IsSerialized(f) && f.DeclaringType.Assembly.GetName().Name == "Assembly-CSharp") continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map, IsSerialized(f)));
				}

			// Place the copy, then register it and run its messages.
			var t = copyRoot.transformInternal;
			if (parent != null)
			{
				if (worldStays)
				{
					t.parentInternal = parent; parent.children.Add(t);
					t.position = srcGo.transformInternal.position; t.rotation = srcGo.transformInternal.rotation;
				}
				else { t.parentInternal = parent; parent.children.Add(t); }
			}
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			EngineHost.hierarchyVersion++;

			var all = new List<GameObject>();
			Collect(copyRoot, all);
			var scene = parent != null && !parent.gameObjectInternal.isAsset ? parent.gameObjectInternal.sceneData : SceneManagement.SceneManager.SceneForNewObject();
			foreach (var go in all)
			{
				EngineHost.RegisterGameObject(go);
				go.sceneData = scene;
			}
			foreach (var go in all)
				foreach (var c in go.components)
					if (!(c is Transform)) EngineHost.RegisterComponentQuiet(c);
			EngineHost.RefreshTree(copyRoot);
			return original is Component oc ? (Object)map[oc] : copyRoot;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var c in go.transformInternal.children) Collect(c.gameObject, list);
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, false, false);
			go.activeSelfFlag = src.activeSelfFlag;
			go.layer = src.layer;
			go.tag = src.tag;
			go.transformInternal.CopyLocalFrom(src.transformInternal);
			map[src] = go;
			map[src.transformInternal] = go.transformInternal;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy;
				try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (Exception) { copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
				copy.gameObjectInternal = go;
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in src.transformInternal.children)
			{
				var cc = CopyTree(child.gameObject, map, pairs);
				cc.transformInternal.parentInternal = go.transformInternal;
				go.transformInternal.children.Add(cc.transformInternal);
			}
			return go;
		}

		// deep: the field is one Unity serializes, so [Serializable] plain objects are copied too.
		static object CloneValue(object v, Dictionary<object, object> map, bool deep)
		{
			switch (v)
			{
				case null: return null;
				case string _: return v;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				// A delegate is copied and re-pointed at the copied targets in this stub; Unity
				// does not serialize C# delegates, so in its copy such a field keeps the new
				// instance's initial value.
				case Delegate d: return RebindDelegate(d, map);
				case Array a:
					{
						var copy = (Array)a.Clone();
						if (a.Rank == 1 && (!a.GetType().GetElementType().IsValueType || deep && IsSerializableStruct(a.GetType().GetElementType())))
							for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, deep), i);
						return copy;
					}
			}
			var type = v.GetType();
			// A [Serializable] struct of the game's is serialized as its fields are: references inside it re-pointed too.
			if (type.IsValueType && deep && IsSerializableStruct(type))
			{
				object copy = RuntimeHelpers.GetObjectValue(v);
				for (var t = type; t != null && t != typeof(ValueType); t = t.BaseType)
					foreach (var f in t.GetFields(Fields)) f.SetValue(copy, CloneValue(f.GetValue(v), map, IsSerialized(f)));
				return copy;
			}
			if (type.IsValueType) return v;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v;
				var copy = (IList)Activator.CreateInstance(type, src.Count);
				foreach (var e in src) copy.Add(CloneValue(e, map, deep));
				return copy;
			}
			// Dictionaries, and the other generic collections below, are copied element by element
			// in this stub; Unity does not serialize them, so in its copy such a field keeps the
			// new instance's initial value.
			if (v is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict) copy[CloneValue(e.Key, map, false)] = CloneValue(e.Value, map, false);
				return copy;
			}
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic" && v is IEnumerable seq)
			{
				var ctor = type.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(type.GetGenericArguments()[0]) });
				if (ctor != null)
				{
					var items = new List<object>();
					foreach (var e in seq) items.Add(CloneValue(e, map, deep));
					if (type.GetGenericTypeDefinition() == typeof(Stack<>)) items.Reverse();
					var typed = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()[0]));
					foreach (var e in items) typed.Add(e);
					return ctor.Invoke(new object[] { typed });
				}
			}
			if (deep && type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true && !(v is Object))
			{
				// A plain object met twice maps to one copy in this stub, so shared references and
				// cycles survive; Unity serializes such objects inline, giving each reference its
				// own copy.
				if (map.TryGetValue(v, out var done)) return done;
				var copy = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(Fields)) f.SetValue(copy, CloneValue(f.GetValue(v), map, IsSerialized(f)));
				return copy;
			}
			return v;
		}

		static Delegate RebindDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (var part in d.GetInvocationList())
			{
				var p = part;
				if (part.Target != null && !part.Method.IsStatic && map.TryGetValue(part.Target, out var nt))
				{
					try { p = Delegate.CreateDelegate(part.GetType(), nt, part.Method); } catch (Exception) { p = part; }
				}
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}
}
