using UnityEngine;

/// <summary>
/// Dispatch animation event to me or other target
/// </summary>
public class AnimEventDispatcher : MonoBehaviour
{
	/// <summary>
	/// taget gameobject
	/// </summary>
	[SerializeField]
	GameObject target = null;

	/// <summary>
	/// Dispatch animation event
	/// </summary>
	/// <param name="eventName">Event name.</param>
	public void DispatchEvent(string eventName)
	{
		// Calls OnAnimationEvent on every component of target; logs an error when none has it.
		target.SendMessage("OnAnimationEvent", eventName);
	}
}
