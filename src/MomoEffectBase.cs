/*
 * Base for pooled visual effects. Play cancels any earlier run, stores the completion callback and
 * runs the OnPlay hook, and unless loop is set it schedules Stop after duration seconds. Stop runs
 * OnStop and then the callback, waiting stopDelayTime first when that is set. Awake records the
 * starting sorting order of each child tk2dSprite, so SetSortingOrder offsets from those orders
 * and repeated calls don't stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MomoEffectBase : MonoBehaviour
{
	public struct tk2dSpriteInfo
	{
		public tk2dSprite image;

		/// <summary>
		/// Order captured at Awake. SetSortingOrder adds offsets to it, so setting 5 twice still
		/// gives original + 5.
		/// </summary>
		public int originalOrder;

		public tk2dSpriteInfo(tk2dSprite sprite)
		{
			image = sprite;
			originalOrder = image.SortingOrder;
		}

		public void SetSortingOrder(int order)
		{
			image.SortingOrder = originalOrder + order;
		}
	}

	public bool loop;

	public float stopDelayTime;

	protected Action onComplete;

	/// <summary>
	/// String callback set only by the Play overload that takes it, and cleared in Awake.
	/// </summary>
	protected Action<string> cdh;

	protected float duration = 1f;

	public string playAudioClip = string.Empty;

	private List<tk2dSpriteInfo> spriteInfoList = new List<tk2dSpriteInfo>();

	private void Awake()
	{
		spriteInfoList.Clear();
		tk2dSprite[] componentsInChildren = base.gameObject.GetComponentsInChildren<tk2dSprite>(true);
		tk2dSprite[] array = componentsInChildren;
		foreach (tk2dSprite sprite in array)
		{
			spriteInfoList.Add(new tk2dSpriteInfo(sprite));
		}
		cdh = null;
		OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	public void SetParent(Transform parent)
	{
		base.transform.parent = parent;
		base.transform.localScale = Vector3.one;
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
	}

	public virtual void SetTransform(Vector3 pos, Quaternion rot)
	{
		base.transform.SetPositionAndRotation(pos, Quaternion.identity);
	}

	public void Play(float _duration, Action _onComplete)
	{
		duration = _duration;
		// A zero or negative duration means looping, e.g., Play(-1f, null) never schedules an
		// automatic Stop.
		loop = _duration <= 0f;
		Play(_onComplete);
	}

	public void Play(Action<string> _onEvent, Action _onComplete)
	{
		cdh = _onEvent;
		Play(_onComplete);
	}

	public void Play(Action _onComplete)
	{
		// Cancels coroutines from an earlier play first, so a replay isn't cut short by the old
		// timed Stop.
		OnStop();
		onComplete = _onComplete;
		OnPlay();
		if (!playAudioClip.IsNullOrEmpty())
		{
			Logger.Log("MomoEffectBase::Play " + base.name + "-" + playAudioClip);
			AudioController.Play(playAudioClip);
		}
		if (!loop)
		{
			StartCoroutine(WaitForSeconds(duration, Stop));
		}
	}

	protected virtual void OnPlay()
	{
	}

	public virtual void Stop()
	{
		// An inactive object returns here without running OnStop or onComplete.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (stopDelayTime > 0.0001f)
		{
			StartCoroutine(WaitForSeconds(stopDelayTime, delegate
			{
				OnStop();
				if (onComplete != null)
				{
					onComplete();
				}
			}));
		}
		else
		{
			OnStop();
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

	protected virtual void OnStop()
	{
		StopAllCoroutines();
	}

	protected IEnumerator WaitForSeconds(float time, Action onNext)
	{
		yield return new WaitForSeconds(time);
		if (onNext != null)
		{
			onNext();
		}
	}

	public virtual void SetColor(Color color)
	{
	}

	public virtual void SetEmission(bool enable)
	{
	}

	public virtual void SetLoop(bool enable)
	{
	}

	public virtual void SetRotation(Quaternion rot)
	{
		base.transform.localRotation = rot;
	}

	public virtual void SetSortingOrder(int order)
	{
		// The struct copy still refers to the same sprite, so the order change reaches the real
		// sprite.
		spriteInfoList.ForEach(delegate(tk2dSpriteInfo image)
		{
			image.SetSortingOrder(order);
		});
	}
}
