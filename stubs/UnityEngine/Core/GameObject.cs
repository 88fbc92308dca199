// Stand-in for the Unity engine (UnityEngine): GameObject, a node of the scene tree holding components.
// Activation runs Awake/OnEnable/OnDisable down the tree through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformInternal;
		internal bool activeSelfFlag = true;
		internal bool isAsset; // prefab placeholder: no messages, not in any scene
		internal SceneManagement.SceneData sceneData;
		int activeCacheVersion = -1;
		bool activeCache;

		public GameObject() : this("New Game Object") { }
		// While the start program completes a prefab placeholder (EngineHost.PrefabBuilders), new objects are parts of it.
		[ThreadStatic] internal static bool buildingPrefab;
		public GameObject(string name) : this(name, buildingPrefab) { }
		public GameObject(string name, params Type[] components) : this(name, buildingPrefab)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset, bool register = true)
		{
			this.name = name;
			isAsset = asset;
			transformInternal = new Transform();
			transformInternal.gameObjectInternal = this;
			components.Add(transformInternal);
			if (!asset && register) EngineHost.RegisterGameObject(this);
		}

		public GameObject gameObject => this;
		public Transform transform => transformInternal;
		/// <summary>
		/// Any int is stored here, unlike Unity, whose setter accepts only layers 0 to 31 and logs
		/// an error for any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, whereas Unity throws a UnityException when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string tag) => this.tag == tag;
		public bool isStatic { get; set; }
		public SceneManagement.Scene scene => SceneManagement.Scene.Of(sceneData);

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				if (activeCacheVersion == EngineHost.hierarchyVersion) return activeCache;
				var p = transformInternal.parentInternal;
				activeCache = activeSelfFlag && (p == null || p.gameObject.activeInHierarchy);
				activeCacheVersion = EngineHost.hierarchyVersion;
				return activeCache;
			}
		}

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineHost.hierarchyVersion++;
			EngineHost.RefreshTree(this);
		}

		// Components
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (componentType == typeof(Transform)) return transformInternal;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.InitSerializedDefaults(c, 0);
			c.gameObjectInternal = this;
			components.Add(c);
			if (!isAsset) EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchyOrAsset) yield break;
			yield return this;
			foreach (var child in transformInternal.children.ToArray())
				foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}
		// For prefab placeholders Unity looks at activeSelf only.
		bool activeInHierarchyOrAsset => isAsset ? activeSelfFlag && (transformInternal.parentInternal == null || transformInternal.parentInternal.gameObject.activeInHierarchyOrAsset) : activeInHierarchy;

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var g in SelfAndDescendants(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			foreach (var g in SelfAndDescendants(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

		IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
		{
			for (var t = transformInternal; t != null; t = t.parentInternal)
				if (includeInactive || t.gameObject.activeInHierarchyOrAsset) yield return t.gameObject;
		}
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			foreach (var g in SelfAndAncestors(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public Component GetComponentInParent(Type type)
		{
			foreach (var g in SelfAndAncestors(false)) { var c = g.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

		// Messages
		public void SendMessage(string methodName) => EngineHost.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => EngineHost.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => EngineHost.SendMessage(this, methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => EngineHost.SendMessage(this, methodName, value, true, options);
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in SelfAndDescendants(false))
				any |= EngineHost.SendMessage(g, methodName, parameter, parameter != null, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (var g in SelfAndAncestors(false))
				any |= EngineHost.SendMessage(g, methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// Lookup
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var g in EngineHost.LiveGameObjects())
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				var t = g.transformInternal; bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentInternal; ok = t != null && t.name == parts[i]; }
				if (ok && rooted && t.parentInternal != null) ok = false;
				if (ok) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// A tag that is not defined just finds nothing (null) in this stub, unlike Unity, which
		/// throws a UnityException for it; FindGameObjectsWithTag below likewise gives an empty
		/// array here instead of throwing.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => EngineHost.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.LiveGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
