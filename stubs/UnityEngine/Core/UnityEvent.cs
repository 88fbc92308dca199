// Stand-in for the Unity engine (UnityEngine.Events): a persistent-less UnityEvent with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		// Listeners added or removed while invoking take effect on the next Invoke.
		public void Invoke()
		{
			foreach (var call in _listeners.ToArray())
				call();
		}
	}
}
