/*
 * Gates per-frame touch handling. Update forwards to the current TouchHandler only when touch is
 * enabled and not blocked, no out-game tutorial is processing, and the handler's Checked delegate
 * returns true.
 */
using System;
using UnityEngine;

public class TouchController : Singleton<TouchController> {
	static bool blocked;
	[SerializeField] public static bool Enabled { get; set; }
	/// <summary>
	/// Setting Blocked also sets UICamera.ignoreAllEvents, so a block stops UI events as well as
	/// gestures.
	/// </summary>
	[SerializeField] public static bool Blocked
	{
		get { return blocked; }
		set {
			blocked = value;
			UICamera.ignoreAllEvents = value;
		}
	}
	[SerializeField] TouchHandler currTouchHandler;

	System.Collections.Generic.List<string> blockedList = new System.Collections.Generic.List<string>();

	public void Reset()
	{
		blockedList.Clear();
		blocked = false;
		UICamera.ignoreAllEvents = false;
	}

	void Start()
	{
		blockedList.Clear();
		blocked = false;
		UICamera.ignoreAllEvents = false;
		// Enabled starts false, and SetTouchHandler only ever sets it false, so some other caller
		// must turn touch on.
		Enabled= false;
	}

	void Update()
	{
		if (!Enabled) return;
		if (Blocked) return;
		if (null == currTouchHandler) return;
		if (OutGameTutorialController.IsProcessing) return;

		if(currTouchHandler.Checked.Invoke())
		{
			currTouchHandler.UpdateTouchHandler();
		}
	}

	public void SetTouchHandler(TouchHandler touchHandler = null)
	{
		currTouchHandler = touchHandler;
		
		if (null == touchHandler)
		{
			Enabled = false;
		}
	}
	
	/// <summary>
	/// Blocks are keyed by name and stored once each, so blocking "A" twice and then releasing "A"
	/// once unblocks touch.
	/// </summary>
	public void BlockedTouch(string blockedName)
	{
		if (false == blockedList.Contains(blockedName))
			blockedList.Add(blockedName);

		if (blockedList.Count > 0)
			Blocked = true;
	}

	public void ReleasedTouch(string blockedName)
	{
		if (blockedList.Contains(blockedName))
			blockedList.Remove(blockedName);

		if (blockedList.Count <= 0)
			Blocked = false;
	}
}
