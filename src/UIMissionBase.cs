/*
 * Base for a mission panel. It tracks the mission type, a count and a check mark. SetCount shows
 * either the check mark or the count object, then passes the count to OnSetCount, which plays an
 * entry effect whenever the count drops. Subclasses fill cso with the count object and csp with
 * the icon transform. Priority is set by the layout, which sorts panels with it.
 */
using DorroRa.InGame;
using System;
using UnityEngine;

public class UIMissionBase : MonoBehaviour
{
	[SerializeField]
	protected Animation bodyAnimation;

	protected PlayAnimation playAnimation;

	[SerializeField]
	protected GameObject missionInEffectPrefab;

	private MomoEffectBase missionInEffect;

	[NonSerialized]
	private Mission.Objective _objective;

	protected GameObject cso;

	protected Transform csp;

	public MissionType Type;

	private UIMissionCheckMark checkMark;

	protected int currentCount;

	public string missionIconPrefix = "missionIcon";

	public Mission.Objective Objective
	{
		get
		{
			return this._objective;
		}
		set
		{
			this._objective = value;
		}
	}

	public int Priority { get; set; }

	private void Awake()
	{
		if (this.bodyAnimation != null)
		{
			// Without a bodyAnimation, playAnimation stays null and PlayEffect only plays the
			// spawned effect.
			this.playAnimation = new PlayAnimation(this.bodyAnimation);
		}
	}

	/// <summary>
	/// Cleared means the check mark exists and is currently active and enabled.
	/// </summary>
	public bool IsCleared()
	{
		return this.checkMark != null && this.checkMark.isActiveAndEnabled;
	}

	/// <summary>
	/// Mission types are spaced 65536 apart and the category is added on top, so types sort first.
	/// For example, HyperClear with category 3 gives 65539, which is below StoneClear's 131072.
	/// Types not listed start from int.MaxValue and sort last.
	/// </summary>
	public static int GetMissionPriority(MissionType missionType, int? category = null)
	{
		int num = 2147483647;
		switch (missionType)
		{
		case MissionType.BlockClear:
			num = 0;
			break;
		case MissionType.HyperClear:
			num = 65536;
			break;
		case MissionType.StoneClear:
			num = 131072;
			break;
		case MissionType.IceClear:
			num = 196608;
			break;
		case MissionType.CakeMove:
			num = 262144;
			break;
		case MissionType.JellyClear:
			num = 327680;
			break;
		case MissionType.DrawingClear:
			num = 393216;
			break;
		case MissionType.TornadoClear:
			num = 458752;
			break;
		}
		return num + ((category == null) ? 0 : category.Value);
	}

	public virtual void OnInit(MissionType missionType, int category = -1)
	{
		this.Type = missionType;
		if (this.checkMark == null)
		{
			// The true argument also finds the check mark while it is inactive, which it is after
			// being hidden.
			this.checkMark = base.gameObject.GetComponentInChildren<UIMissionCheckMark>(true);
		}
		this.EnableCheckMark(false);
		// Resetting to 0 means the first SetCount never counts as a drop, so it plays no effect.
		this.currentCount = 0;
	}

	public void SetCount(int count, bool iscleared = false)
	{
		this.EnableCheckMark(iscleared);
		this.SetActiveCount(!iscleared);
		this.OnSetCount(count);
	}

	private void PlayMissionInEffect()
	{
		// The effect is created once under this panel and reused; after it finishes, it is hidden
		// again.
		if (this.missionInEffect == null && this.missionInEffectPrefab != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.missionInEffectPrefab, base.transform);
			this.missionInEffect = gameObject.GetComponent<MomoEffectBase>();
		}
		if (this.missionInEffect != null)
		{
			this.missionInEffect.gameObject.SetActive(true);
			this.missionInEffect.Play(delegate
			{
				this.missionInEffect.gameObject.SetActive(false);
			});
		}
	}

	protected void PlayEffect()
	{
		this.PlayMissionInEffect();
		if (this.playAnimation != null)
		{
			this.playAnimation.StopAndPlay("Mission_In", null, 0f, false);
		}
	}

	protected virtual void OnSetCount(int count)
	{
		// Only a decrease plays the effect; for example, going from 5 to 4 plays it, and going
		// from 4 to 6 does not.
		if (this.currentCount > count)
		{
			this.PlayEffect();
		}
		this.currentCount = count;
	}

	public void EnableCheckMark(bool active)
	{
		// Showing is skipped when the mark is already active and enabled, so its animation does
		// not restart. Hiding always goes through.
		if (this.checkMark != null && (this.checkMark.isActiveAndEnabled != active || !active))
		{
			this.checkMark.SetActive(active);
		}
	}

	public void SetActiveCount(bool active)
	{
		if (this.cso != null)
		{
			this.cso.SetActive(active);
		}
	}

	public GameObject GetIconObject()
	{
		return (!(this.csp != null)) ? null : this.csp.gameObject;
	}
}
