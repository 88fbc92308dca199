// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke,
// messages found by name through reflection). The player loop that calls them is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectInternal;

		public GameObject gameObject => gameObjectInternal;
		public Transform transform => gameObjectInternal?.transformInternal;
		internal override string GetObjectName() => gameObjectInternal != null ? gameObjectInternal.name : base.GetObjectName();
		internal override void SetObjectName(string value) { if (gameObjectInternal != null) gameObjectInternal.name = value; else base.SetObjectName(value); }
		public string tag { get => gameObjectInternal.tag; set => gameObjectInternal.tag = value; }
		public bool CompareTag(string tag) => gameObjectInternal.CompareTag(tag);

		public T GetComponent<T>() => gameObjectInternal != null ? gameObjectInternal.GetComponent<T>() : default;
		public Component GetComponent(Type type) => gameObjectInternal?.GetComponent(type);
		public Component GetComponent(string type) => gameObjectInternal?.GetComponent(type);
		public T[] GetComponents<T>() => gameObjectInternal.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => gameObjectInternal.GetComponents(results);
		public Component[] GetComponents(Type type) => gameObjectInternal.GetComponents(type);
		public T GetComponentInChildren<T>() => gameObjectInternal.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => gameObjectInternal.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObjectInternal.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObjectInternal.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectInternal.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> result) => gameObjectInternal.GetComponentsInChildren(false, result);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => gameObjectInternal.GetComponentsInChildren(includeInactive, result);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObjectInternal.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => gameObjectInternal.GetComponentInParent<T>();
		public T GetComponentInParent<T>(bool includeInactive) => gameObjectInternal.GetComponentInParent<T>(includeInactive);
		public Component GetComponentInParent(Type type) => gameObjectInternal.GetComponentInParent(type);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectInternal.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName) => gameObjectInternal.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObjectInternal.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObjectInternal.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObjectInternal.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => gameObjectInternal.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter) => gameObjectInternal.BroadcastMessage(methodName, parameter);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObjectInternal.BroadcastMessage(methodName, parameter, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectInternal.SendMessageUpwards(methodName, value, options);

		// Called once per frame by the player loop, after the Update messages, for each component of an
		// active GameObject that is not a disabled Behaviour. Built-in components that progress by
		// themselves override it.
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) EngineHost.UpdateEnabledState(mb);
				else OnEngineEnabledChanged();
			}
		}
		public bool isActiveAndEnabled => enabledFlag && !destroyed && gameObjectInternal != null && gameObjectInternal.activeInHierarchy;
		// For built-in behaviours that react to being enabled/disabled.
		internal virtual void OnEngineEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState, pendingStart;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// This stub only stores the value, unlike Unity, where setting it to false skips the GUI
		/// layout phase before OnGUI.
		/// </summary>
		public bool useGUILayout { get; set; } = true;
		public static void print(object message) => Debug.Log(message);

		// Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = MessageCache.Find(GetType(), methodName, value != null ? 1 : -1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); return null; }
			return Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => ReferenceEquals(c.root, routine));
		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => ReferenceEquals(c, routine));
		public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

		// Invoke
		public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
		public bool IsInvoking() => EngineHost.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
	}
}
