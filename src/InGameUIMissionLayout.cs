/*
 * Keeps a fixed pool of mission panels: the goal score panel and the clear-mission panels.
 * _uiObjects records which panels are in use. Activating a panel claims one and sets its priority;
 * deactivating frees the matching panels and parks them under the pool transform. Both end with
 * UpdateLayout, which chooses an anchor set by how many panels are in use and places them in
 * priority order. Awake parks every panel first, so all start free.
 */
using DorroRa.InGame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InGameUIMissionLayout : MonoBehaviour
{
	[SerializeField]
	private Transform[] _mission1;
	[SerializeField]
	private Transform[] _mission2;
	[SerializeField]
	private Transform[] _mission3;
	[SerializeField]
	private Transform[] _mission4;
	[SerializeField]
	private Transform _missionObjPool;
	[SerializeField]
	private Transform[] _missionClears;
	[SerializeField]
	private Transform _goalScore;
	/// <summary>
	/// Maps each panel to whether it is in use. DeactivateAllMissionUIs fills it from
	/// MissionObjects, which skips null entries.
	/// </summary>
	private Dictionary<Transform, bool> _uiObjects = new Dictionary<Transform, bool>();

	/// <summary>
	/// Yields the goal score panel when it is assigned, then each non-null clear-mission panel.
	/// </summary>
	public IEnumerable<Transform> MissionObjects
	{
		get
		{
			if (this._goalScore != null)
			{
				yield return this._goalScore;
			}
			foreach (Transform t in 
				from tr in this._missionClears
				where tr != null
				select tr)
			{
				yield return t;
			}
		}
	}

	public void DeactivateMissionUI(MissionType missionType)
	{
		switch (missionType)
		{
		case MissionType.GoalScore:
			this._uiObjects[this._goalScore] = false;
			break;
		case MissionType.JellyClear:
		case MissionType.CakeMove:
		case MissionType.BlockClear:
		case MissionType.HyperClear:
		case MissionType.EggClear:
		case MissionType.JewelryClear:
		case MissionType.DrawingClear:
		case MissionType.StoneClear:
		case MissionType.TornadoClear:
		case MissionType.IceClear:
		{
			Transform[] missionClears = this._missionClears;
			for (int i = 0; i < missionClears.Length; i++)
			{
				Transform panel = missionClears[i];
				UIMissionBase missionUI = panel.GetComponent<UIMissionBase>();
				if (missionUI != null && missionUI.Type == missionType)
				{
					// Frees every in-use panel showing this mission type, not only the first one.
					this._uiObjects[panel] = false;
				}
			}
			break;
		}
		}
		// Parks every free panel, including ones freed earlier, at the pool's origin with unit
		// scale.
		foreach (Transform t in from pair in this._uiObjects
		where !pair.Value
		select pair.Key)
		{
			t.parent = this._missionObjPool;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
		}
		this.UpdateLayout();
	}

	/// <summary>
	/// Picks a panel for a mission. The goal score panel is always used for GoalScore. For clear
	/// missions, it first reuses an in-use panel the predicate accepts. Failing that, it claims the
	/// first free panel. It returns null when none is free or the type is not handled.
	/// </summary>
	private Transform _activatedMissionObj(MissionType missionType, Func<Transform, bool> equality)
	{
		if (equality == null)
		{
			// A null predicate matches nothing, so the reuse pass is skipped and a free panel is
			// claimed.
			equality = ((Transform tr) => false);
		}
		switch (missionType)
		{
		case MissionType.GoalScore:
			this._uiObjects[this._goalScore] = true;
			return this._goalScore;
		case MissionType.JellyClear:
		case MissionType.CakeMove:
		case MissionType.BlockClear:
		case MissionType.HyperClear:
		case MissionType.EggClear:
		case MissionType.JewelryClear:
		case MissionType.DrawingClear:
		case MissionType.StoneClear:
		case MissionType.TornadoClear:
		case MissionType.IceClear:
		{
			Transform[] missionClears = this._missionClears;
			for (int i = 0; i < missionClears.Length; i++)
			{
				Transform panel = missionClears[i];
				if (this._uiObjects[panel] && equality.Invoke(panel))
				{
					return panel;
				}
			}
			for (int i = 0; i < missionClears.Length; i++)
			{
				Transform panel = missionClears[i];
				if (!this._uiObjects[panel])
				{
					this._uiObjects[panel] = true;
					return panel;
				}
			}
			break;
		}
		}
		return null;
	}

	private void Awake()
	{
		this.DeactivateAllMissionUIs();
	}

	public void DeactivateAllMissionUIs()
	{
		this._uiObjects.Clear();
		foreach (Transform panel in this.MissionObjects)
		{
			panel.parent = this._missionObjPool;
			panel.localPosition = Vector3.zero;
			panel.localScale = Vector3.one;
			this._uiObjects.Add(panel, false);
		}
	}

	/// <summary>
	/// Anchor sets exist for one to four panels; any other count, including zero or five, uses the
	/// four-slot set.
	/// </summary>
	public Transform[] _getLayoutAnchors(int count)
	{
		switch (count)
		{
		case 1:
			return this._mission1;
		case 2:
			return this._mission2;
		case 3:
			return this._mission3;
		case 4:
			return this._mission4;
		default:
			return this._mission4;
		}
	}

	public GameObject ActivateMissionUI(MissionType missionType, int category, Func<Transform, bool> equality = null)
	{
		Transform panel = this._activatedMissionObj(missionType, equality);
		if (panel == null)
		{
			Logger.LogWarning.Invoke("No available mission UI object: " + missionType);
			return null;
		}
		UIMissionBase missionUI = panel.GetComponent<UIMissionBase>();
		if (missionUI != null)
		{
			// Priority only decides the panel's order in UpdateLayout.
			missionUI.Priority = UIMissionBase.GetMissionPriority(missionType, category);
		}
		this.UpdateLayout();
		return panel.gameObject;
	}

	public void UpdateLayout()
	{
		// The anchor set depends on how many panels are in use, e.g. three in use selects
		// _mission3.
		Transform[] anchors = this._getLayoutAnchors((from pair in this._uiObjects
		where pair.Value
		select pair).Count<KeyValuePair<Transform, bool>>());
		int slot = 0;
		// Panels in use are sorted by ascending priority, so the lowest priority takes anchors[0].
		// A panel without UIMissionBase counts as priority 0.
		foreach (Transform panel in
			from p in this._uiObjects
			where p.Value
			select p into p
			select p.Key into t
			orderby t.GetComponent<UIMissionBase>() ? t.GetComponent<UIMissionBase>().Priority : 0
			select t)
		{
			// Panels beyond the anchor count are not moved; they stay where they were.
			if (slot < anchors.Length)
			{
				panel.parent = anchors[slot];
				panel.localPosition = Vector3.zero;
				panel.localScale = Vector3.one;
			}
			slot++;
		}
	}

	public T ActivateMissionUI<T>(MissionType missionType, int category, Func<T, bool> equality = null) where T : UIMissionBase
	{
		// Wraps the typed predicate. A panel matches only when a predicate was given and it
		// accepts the panel's T component.
		GameObject missionObject = this.ActivateMissionUI(missionType, category, (Transform tr) => equality != null && equality(tr.GetComponent<T>()));
		if (missionObject == null)
		{
			return null;
		}
		return missionObject.GetComponent<T>();
	}

	/// <summary>
	/// Lists the T components of panels in use that the predicate accepts; a null predicate accepts
	/// all of them.
	/// </summary>
	public IEnumerable<T> GetMissionUI<T>(Func<T, bool> equality = null) where T : UIMissionBase
	{
		if (equality == null)
		{
			equality = ((T tr) => true);
		}
		foreach (Transform tr in
			from p in this._uiObjects
			where p.Value
			select p into p
			select p.Key)
		{
			T comp = tr.GetComponent<T>();
			if (comp != null && equality.Invoke(comp))
			{
				yield return comp;
			}
		}
		yield break;
	}
}
