/*
 * A main boss view that resets its clear effect, hold container and progress when a boss is set.
 * It tracks a body frame index from progress on each hit and runs a timed clear sequence.
 * AnimTakeDamage picks the frame from progress bands and hands an action to a coroutine that runs
 * it after one second. ShowClearEff raises Jewel.readyCount while the clear effect plays and
 * lowers it at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Momo;
using static Momo.ConstantValues;
using System;

public class MainBoss : Boss
{
	[SerializeField]
	private GameObject _clearHeartEffect = null;

	[SerializeField]
	private GameObject _baseHolds = null;

	Vector3 _bodyPosition;

	int _curBossFrame = 0;

	public void SetBoss(BossCategory boss)
	{
		Logger.Log("SetBoss");
		this.ShowWeakPoint(false);

		this._clearHeartEffect.SetActive(false);
		this._baseHolds.SetActive(true);

		this.progress = 1.0f;

		this.category = boss;
		this._curBossFrame = 0;
		this.SetFrameBossBody(boss);
	}

	public void SetFrameBossBody(BossCategory category)
	{
	}

	public override void OnDestroy()
	{
		this._clearHeartEffect = null;
		this._baseHolds = null;
		base.OnDestroy();
	}

	public override void PlayShowWeakPoint()
	{
		// nothing to do
	}

	public override void SetExposedEffectAlpha(float a, float radian, bool isRising)
	{
		// Any remaining durability forces the alpha to zero, so the exposed effect shows only at
		// zero durability.
		if (this.durability > 0)
		{
			a = 0;
		}
		base.SetExposedEffectAlpha(a, radian, isRising);
	}

	/// <summary>
    /// 아주 짧은 시간 보스가 타격 당했다에 대한 특별한 효과없는 처리를 수행.
    /// </summary>
    /// <param name="isWeakPoint">이 타격이 약점 부위의 타격이었는지 여부</param>
	public override void AnimTakeDamage(bool isWeakPoint)
	{
		base.AnimTakeDamage(isWeakPoint);

		Action preAttackAction = null;

		// Example: progress 0.8 gives frame 1, 0.6 gives 2, and both 0.3 and 0.1 give 3. An action
		// is built only when the frame changes, so later hits in the same band pass null.
		if (this.progress > 0.75f)
		{
			if (this._curBossFrame != 1)
			{
				this._curBossFrame = 1;
				preAttackAction = () =>
				{
                };
			}
		}
		else if (this.progress > 0.5f)
		{
			if (this._curBossFrame != 2)
			{
				this._curBossFrame = 2;
				preAttackAction = () =>
				{
				};
			}
		}
		else if (this.progress > 0.25f)
		{
			if (this._curBossFrame != 3)
			{
				this._curBossFrame = 3;
				preAttackAction = () =>
				{
				};
			}
		}
		else
		{
			if (this._curBossFrame != 3)
			{
				this._curBossFrame = 3;
				preAttackAction = () =>
				{
				};
			}
		}
		StartCoroutine(this.ShowBodyAttackEff(preAttackAction));
	}

	private IEnumerator ShowBodyAttackEff(System.Action action = null)
	{
		yield return new WaitForSeconds(1.0f);
		if(null != action)
		{
			action();
		}
	}

	public override void AnimClear()
	{
		StartCoroutine(this.ShowClearEff());
	}

	/// <summary>
	/// 보스 클리어 연출
	/// </summary>
	private IEnumerator ShowClearEff()
	{
		// This increment is matched by the decrement after the 1.3 seconds of waits below.
		Jewel.readyCount++;

		this.ShowWeakPoint(false);

		// weakpoint.show된후 호출되야 한다~
		yield return new WaitForSeconds(0.3f);

		this._clearHeartEffect.SetActive(true);

		yield return new WaitForSeconds(1.0f);

		// 보스를 맑은 하트 있는 상태로 보냄.
		this._curBossFrame = 4;

		this._baseHolds.SetActive(false); 

		Jewel.readyCount--;
	}
}
