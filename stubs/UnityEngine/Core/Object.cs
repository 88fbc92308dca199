// Stand-in for the Unity engine (UnityEngine): UnityEngine.Object, the base of every engine object.
// A destroyed object compares equal to null; Instantiate deep-copies a GameObject tree (see Cloner.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		internal int instanceId = ++nextInstanceId;
		internal bool destroyed, destroying;
		string objectName;

		internal virtual string GetObjectName() => objectName;
		internal virtual void SetObjectName(string value) => objectName = value;
		internal void NewInstanceId() => instanceId = ++nextInstanceId;

		public string name { get => GetObjectName(); set => SetObjectName(value); }
		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => instanceId;
		public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

		// Instantiate
		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

		// Destroy
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// allowDestroyingAssets is ignored here, so an asset is destroyed like any other object,
		/// whereas Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			EngineHost.DestroyNow(obj);
		}
		/// <summary>
		/// Any object is accepted here and the root of its tree is moved, whereas Unity applies
		/// DontDestroyOnLoad only to root GameObjects (or components on them) and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
		}

		// Find
		static IEnumerable<Object> LiveObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
				return EngineHost.LiveGameObjects().Where(g => g.activeInHierarchy);
			return EngineHost.LiveComponents().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
		}
		public static T FindObjectOfType<T>() => (T)(object)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => LiveObjects(type).FirstOrDefault(o => type.IsInstanceOfType(o));
		public static T[] FindObjectsOfType<T>() => LiveObjects(typeof(T)).OfType<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => LiveObjects(type).Where(o => type.IsInstanceOfType(o)).ToArray();

		// Copy of a non-GameObject asset (TextAsset, ScriptableObject, textures...).
		internal virtual Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.NewInstanceId();
			copy.destroyed = false;
			return copy;
		}
		// Called when the object is destroyed (after the messages), for assets and built-ins to release state.
		internal virtual void OnEngineDestroyed() { }
	}

}
