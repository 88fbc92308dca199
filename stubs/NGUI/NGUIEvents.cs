// Stand-in for NGUI (Tasharen Entertainment), global namespace: event delegates, event listeners, the UI
// camera with the host's click and press entries, BetterList, RealTime and NGUITools. Nothing is drawn
// or ray-cast: the host names the object that is clicked, and NGUI's event messages (OnPress, OnClick)
// are delivered to that object's components as NGUI's UICamera does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[NonSerialized] Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }

	public bool isValid => mCallback != null;

	public bool Execute()
	{
		if (mCallback == null)
			return false;
		mCallback();
		return true;
	}

	public void Clear() { mCallback = null; }

	public override bool Equals(object obj)
	{
		if (obj == null)
			return !isValid;
		if (obj is Callback cb)
			return mCallback != null && mCallback.Equals(cb);
		if (obj is EventDelegate del)
			return ReferenceEquals(this, del) || (mCallback != null && mCallback.Equals(del.mCallback));
		return false;
	}

	public override int GetHashCode() => mCallback != null ? mCallback.GetHashCode() : 0;

	// Runs each delegate of the list once, in order. The list may change while it runs: a delegate removed
	// by an earlier one is skipped, one added is kept for the next run, and one-shot delegates leave the
	// list before they run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0)
			return;
		var snapshot = list.ToArray();
		foreach (var del in snapshot)
		{
			if (del == null || !list.Contains(del))
				continue;
			if (del.oneShot)
				list.Remove(del);
			del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		list.Clear();
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		if (list == null)
			return null;
		foreach (var existing in list)
			if (existing != null && existing.Equals(callback))
				return existing;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		return false;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	protected void OnClick() { if (onClick != null) onClick(gameObject); }
	protected void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

// Sits on the camera that draws the UI. Its statics describe the event being delivered.
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public float pressTime;
		public int clickCount;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static Camera mCurrentCamera;

	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static Vector2 lastTouchPosition;
	public static bool isDragging;
	public static bool ignoreAllEvents;
	public static int touchCount => currentTouch != null ? 1 : 0;

	public Camera cachedCamera => GetComponent<Camera>();

	// The camera of the event being delivered; between events, the main UI camera.
	public static Camera currentCamera
	{
		get { return mCurrentCamera != null ? mCurrentCamera : mainCamera; }
		set { mCurrentCamera = value; }
	}

	public static Camera mainCamera
	{
		get
		{
			foreach (var cam in list)
				if (cam != null && cam.enabled && cam.cachedCamera != null)
					return cam.cachedCamera;
			return Camera.main;
		}
	}

	internal static UICamera FindForLayer(int layer)
	{
		foreach (var cam in list)
		{
			if (cam == null || !cam.enabled)
				continue;
			var c = cam.cachedCamera;
			if (c != null && (c.cullingMask & (1 << layer)) != 0)
				return cam;
		}
		return list.Count > 0 ? list[0] : null;
	}

	protected void Awake() { if (!list.Contains(this)) list.Add(this); }
	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
	protected void OnDestroy() { list.Remove(this); }

	// Host entry: a tap on the object (pressed and released over it). Refused when UI events are off,
	// the object is missing or inactive, or a UIButton on it is disabled. The object's components get
	// OnPress(true), OnPress(false) and OnClick in that order, as NGUI sends them.
	public static void HostClick(GameObject go)
	{
		if (!BeginEvent(go))
			return;
		try
		{
			NGUITools.Notify(go, "OnPress", true);
			currentTouch.pressed = null;
			NGUITools.Notify(go, "OnPress", false);
			selectedObject = go;
			currentTouch.clickCount = 1;
			NGUITools.Notify(go, "OnClick", null);
		}
		finally { EndEvent(); }
	}

	// Host entry: the pointer goes down on the object (true) or comes up from it (false).
	public static void HostPress(GameObject go, bool pressed)
	{
		if (!BeginEvent(go))
			return;
		try
		{
			if (!pressed)
				currentTouch.pressed = null;
			NGUITools.Notify(go, "OnPress", pressed);
			if (pressed)
				selectedObject = go;
		}
		finally { EndEvent(); }
	}

	static bool BeginEvent(GameObject go)
	{
		if (ignoreAllEvents || go == null || !go.activeInHierarchy)
			return false;
		foreach (var button in go.GetComponents<UIButton>())
			if (button != null && !button.isEnabled)
				return false;
		current = FindForLayer(go.layer);
		Camera cam = current != null ? current.cachedCamera : NGUITools.FindCameraForLayer(go.layer);
		mCurrentCamera = cam;
		Vector3 screen = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
		lastTouchPosition = new Vector2(screen.x, screen.y);
		currentTouch = new MouseOrTouch { pos = lastTouchPosition, current = go, pressed = go, pressTime = RealTime.time };
		currentTouchID = -1;
		hoveredObject = go;
		return true;
	}

	static void EndEvent()
	{
		currentTouch = null;
		currentTouchID = -100;
		current = null;
		mCurrentCamera = null;
		isDragging = false;
	}
}

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();

	public int size => items.Count;
	public T this[int i] { get => items[i]; set => items[i] = value; }
	public void Add(T item) => items.Add(item);
	public bool Remove(T item) => items.Remove(item);
	public bool Contains(T item) => items.Contains(item);
	public void Clear() => items.Clear();
	public T[] ToArray() => items.ToArray();
	// A copy is walked, so the list may change while it is enumerated.
	public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items.ToArray()).GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

// NGUI's time that ignores Time.timeScale.
public static class RealTime
{
	public static float time => Time.unscaledTime;
	public static float deltaTime => Time.unscaledDeltaTime;
}

public static class NGUITools
{
	// A copy of the prefab (or a new empty object) under the parent, at its origin, on its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject("GameObject");
		if (prefab != null)
			go.name = prefab.name;
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(GameObject parent) => AddChild(parent, null);

	// The lowest raycast depth of the enabled widgets on the object or, when it has none, below it.
	public static int CalculateRaycastDepth(GameObject go)
	{
		var own = go.GetComponent<UIWidget>();
		if (own != null)
			return own.raycastDepth;
		var widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return 0;
		int depth = int.MaxValue;
		foreach (var w in widgets)
			if (w.enabled)
				depth = Mathf.Min(depth, w.raycastDepth);
		return depth;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera cam = UICamera.mainCamera;
		if (cam != null && (cam.cullingMask & mask) != 0)
			return cam;
		UICamera ui = UICamera.FindForLayer(layer);
		if (ui != null && ui.cachedCamera != null && (ui.cachedCamera.cullingMask & mask) != 0)
			return ui.cachedCamera;
		foreach (var c in Camera.allCameras)
			if (c != null && (c.cullingMask & mask) != 0)
				return c;
		return null;
	}

	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			var comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	// NGUI's event message: every component of the object that has a method of that name (private ones
	// too, in base classes as well) gets it, with the argument when the method takes one.
	internal static void Notify(GameObject go, string message, object arg)
	{
		if (go == null)
			return;
		foreach (var comp in go.GetComponents<MonoBehaviour>())
		{
			if (comp == null)
				continue;
			for (Type type = comp.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = FindMessage(type, message, arg);
				if (method == null)
					continue;
				try { method.Invoke(comp, method.GetParameters().Length == 0 ? null : new[] { arg }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
				break;
			}
		}
	}

	static MethodInfo FindMessage(Type type, string message, object arg)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		MethodInfo none = null;
		foreach (var m in type.GetMethods(flags))
		{
			if (m.Name != message)
				continue;
			var ps = m.GetParameters();
			if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
				return m;
			if (ps.Length == 0)
				none = m;
		}
		return none;
	}

	// The local bounds, relative to `relativeTo`, of the widgets under `content` (inactive ones when
	// asked), from their world corners.
	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool includeInactive = false)
	{
		if (content == null || relativeTo == null)
			return new Bounds(Vector3.zero, Vector3.zero);
		var widgets = content.GetComponentsInChildren<UIWidget>(includeInactive);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (var w in widgets)
		{
			if (!includeInactive && !w.enabled)
				continue;
			foreach (var corner in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					min = max = v;
					any = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
					max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
				}
			}
		}
		if (!any)
			return new Bounds(Vector3.zero, Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
