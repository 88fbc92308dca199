// Stand-in for the Unity engine (UnityEngine): Resources, TextAsset and ScriptableObject.
// Resources.Load reads text assets from EngineHost.ResourcesRoot (src/Resources). Prefabs and art are not in
// the repository: a GameObject/component request with no file gets a blank placeholder prefab carrying the
// component of that name (serialized object fields given blank children), art requests a blank asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
		public byte[] bytes => (byte[])data.Clone();
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public long dataSize => data.Length;
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			var awake = MessageCache.Find(type, "Awake", 0);
			if (awake != null) MessageCache.Call(so, awake);
			var enable = MessageCache.Find(type, "OnEnable", 0);
			if (enable != null) MessageCache.Call(so, enable);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(string className) => CreateInstance(Resources.FindType(className, typeof(ScriptableObject)));
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".yml", ".fnt", ".tsv", ".md", "" };
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			string key = type.FullName + ":" + path;
			if (assets.TryGetValue(key, out var cached) && cached) return cached;
			var file = FindFile(path);
			Object result = null;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			if (file != null && (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)))
				result = new TextAsset(last, File.ReadAllBytes(file));
			else if (typeof(TextAsset).IsAssignableFrom(type))
				return null;
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (file == null || type.IsAbstract) return null;
				var so = ScriptableObject.CreateInstance(type);
				so.name = last;
				// Here a ScriptableObject is filled from a JSON text file through JsonUtility,
				// whereas Unity loads it from its own serialized asset file.
				JsonUtility.FromJsonOverwrite(new TextAsset(last, File.ReadAllBytes(file)).text, so);
				result = so;
			}
			else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				var prefab = Prefab(path, last, type);
				result = type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
				// When the placeholder lacks the requested component, it is added here, whereas
				// Unity gives null when the prefab has no such component.
				if (result == null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) result = prefab.AddComponent(type);
				return result;
			}
			else if (!type.IsAbstract)
			{
				result = CreateBlank(type);
				if (result == null) return null;
				result.name = last;
			}
			if (result != null) assets[key] = result;
			return result;
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			var dir = FindDirectory(path.Replace('\\', '/').Trim('/'));
			if (dir == null) return new Object[0];
			return Directory.GetFiles(dir).Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) && Path.GetExtension(f) != "")
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load((path.Trim('/') + "/" + Path.GetFileNameWithoutExtension(f)).Trim('/'), type)).Where(o => o != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var req = new ResourceRequest();
			req.onApply = () => req.loaded = Load(path, type);
			EngineHost.CompleteNextFrame(req);
			return req;
		}

		/// <summary>
		/// Nothing is unloaded here; the operation only completes on the next frame, whereas Unity
		/// frees assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			EngineHost.CompleteNextFrame(op);
			return op;
		}
		/// <summary>
		/// The body is empty, so the asset stays cached and nothing is freed, unlike Unity, which
		/// unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		internal static void ClearCache()
		{
			foreach (var a in assets.Values.OfType<GameObject>().ToArray()) if (a) EngineHost.DestroyNow(a);
			assets.Clear();
		}
		internal static void Forget(Object obj)
		{
			foreach (var k in assets.Where(kv => ReferenceEquals(kv.Value, obj)).Select(kv => kv.Key).ToArray()) assets.Remove(k);
		}

		// ---- files ----
		// Application.dataPath: the asset folder whose Resources folder is the one read here, as in Unity. A
		// Resources copy named otherwise is linked in as the Resources folder of an asset folder beside it.
		internal static string AssetFolder
		{
			get
			{
				var root = Path.GetFullPath(EngineHost.ResourcesRoot).TrimEnd('/', '\\');
				if (Path.GetFileName(root) == "Resources") return Path.GetDirectoryName(root);
				var assets = root + ".Assets";
				var link = Path.Combine(assets, "Resources");
				if (!Directory.Exists(link))
				{
					Directory.CreateDirectory(assets);
					Directory.CreateSymbolicLink(link, root);
				}
				return assets;
			}
		}

		static string FindDirectory(string relDir)
		{
			string dir = EngineHost.ResourcesRoot;
			if (!Directory.Exists(dir)) return null;
			if (relDir.Length == 0) return dir;
			foreach (var part in relDir.Split('/'))
			{
				var exact = Path.Combine(dir, part);
				if (Directory.Exists(exact)) { dir = exact; continue; }
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			return dir;
		}
		static string FindFile(string path)
		{
			int slash = path.LastIndexOf('/');
			var dir = FindDirectory(slash < 0 ? "" : path.Substring(0, slash));
			if (dir == null) return null;
			string last = path.Substring(slash + 1);
			var files = Directory.GetFiles(dir);
			foreach (var ext in TextExtensions)
			{
				var f = files.FirstOrDefault(x => Path.GetFileName(x) == last + ext)
					?? files.FirstOrDefault(x => string.Equals(Path.GetFileName(x), last + ext, StringComparison.OrdinalIgnoreCase));
				if (f != null) return f;
			}
			return null;
		}

		// ---- placeholders ----
		// A blank asset (texture, sprite, font, clip, material...): parameterless constructor, else the shortest one.
		static Object CreateBlank(Type type)
		{
			try
			{
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					return (Object)Activator.CreateInstance(type, true);
				var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
				if (ctor == null) return null;
				var args = ctor.GetParameters().Select(p => p.ParameterType == typeof(int) ? 1 : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
				return (Object)ctor.Invoke(args);
			}
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		static GameObject Prefab(string path, string last, Type requested)
		{
			string key = "prefab:" + path;
			if (assets.TryGetValue(key, out var cached) && cached) return (GameObject)cached;
			var go = new GameObject(last, true);
			string className = EngineHost.PrefabComponentNames.TryGetValue(path, out var n) || EngineHost.PrefabComponentNames.TryGetValue(last, out n) ? n : last;
			var ctype = FindType(className, typeof(Component));
			if (ctype == null && requested != null && typeof(Component).IsAssignableFrom(requested) && !requested.IsAbstract) ctype = requested;
			if (ctype != null && !ctype.IsAbstract)
			{
				try
				{
					var c = go.AddComponent(ctype);
					if (c != null) FillFields(go, c);
				}
				catch (Exception e) { Debug.LogException(e); }
			}
			if (EngineHost.PrefabBuilders.TryGetValue(path, out var build) || EngineHost.PrefabBuilders.TryGetValue(last, out build))
			{
				GameObject.buildingPrefab = true;
				try { build(go); }
				catch (Exception e) { Debug.LogException(e); }
				finally { GameObject.buildingPrefab = false; }
			}
			assets[key] = go;
			return go;
		}

		// Each serialized field of a GameObject or component type that is null gets a blank child object, in the
		// component, in its serialized [Serializable] class fields (their base classes' too) and in the elements of
		// its serialized arrays and lists of such classes, as a prefab wired in the editor would have it. A game
		// component made so gets its own fields in turn, unless its class is already being filled further up:
		// a prefab is finite.
		static void FillFields(GameObject go, object target, List<Type> filling = null, int depth = 0)
		{
			filling ??= new List<Type> { target.GetType() };
			foreach (var f in Cloner.CopyableFields(target.GetType()))
			{
				if (!Cloner.IsSerialized(f) || f.FieldType.IsAbstract && f.FieldType != typeof(Component)) continue;
				var current = f.GetValue(target);
				if (depth < 4 && current is System.Collections.IList list && Cloner.IsSerializableClass(Cloner.ElementType(f.FieldType)))
				{
					foreach (var element in list)
						if (element != null) FillFields(go, element, filling, depth + 1);
					continue;
				}
				if (depth < 4 && Cloner.IsSerializableClass(f.FieldType) && current is object inner)
				{
					FillFields(go, inner, filling, depth + 1);
					continue;
				}
				bool isGo = f.FieldType == typeof(GameObject);
				if (!isGo && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
				if (current is Object existing && existing) continue;
				try
				{
					var child = new GameObject(f.Name, true);
					child.transform.SetParent(go.transform, false);
					object value;
					if (isGo) value = child;
					else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(Component)) value = child.transform;
					else value = child.AddComponent(f.FieldType);
					f.SetValue(target, value);
					var made = value as Component;
					if (made != null && made.GetType().Assembly != typeof(Component).Assembly && !filling.Contains(made.GetType()))
					{
						filling.Add(made.GetType());
						FillFields(child, made, filling);
						filling.RemoveAt(filling.Count - 1);
					}
				}
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static Type FindType(string simpleName, Type baseType)
		{
			lock (typesByName)
			{
				string key = baseType.FullName + ":" + simpleName;
				if (typesByName.TryGetValue(key, out var t)) return t;
				var asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1);
				foreach (var a in asms)
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					t = types.FirstOrDefault(x => (x.Name == simpleName || x.FullName == simpleName) && baseType.IsAssignableFrom(x) && !x.IsAbstract);
					if (t != null) break;
				}
				return typesByName[key] = t;
			}
		}
	}
}
