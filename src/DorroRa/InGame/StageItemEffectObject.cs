/*
 * Base component for stage item effects. Awake wraps the body animation in a player and hides the
 * burst object, then calls the OnAwake hook. OnReady shows or hides the root. The position form of
 * OnExcute places the root and plays the configured clip. When the clip ends it raises "bang",
 * then either plays the burst with the completion callback or calls completion itself. Subclasses
 * override OnAwake and the execute overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Momo;
using UnityEngine;

namespace DorroRa.InGame
{
	public class StageItemEffectObject : MonoBehaviour
	{
		public GameObject root;

		public Animation bodyAnimation;

		public string animationClip;

		protected PlayAnimation playAnimation;

		public MomoEffectBase BurstObject;

		public float bangCameraShakingAmount = 12f;

		private void Awake()
		{
			if (bodyAnimation != null)
			{
				playAnimation = new PlayAnimation(bodyAnimation);
			}
			if (BurstObject != null)
			{
				BurstObject.gameObject.SetActive(value: false);
			}
			OnAwake();
		}

		protected virtual void OnAwake()
		{
		}

		public virtual void OnReady(bool initActive)
		{
			if ((bool)root)
			{
				root.SetActive(initActive);
			}
		}

		public virtual void OnEnter(Vector3 position)
		{
		}

		/// <summary>
		/// The two-jewel form does nothing here; only subclasses that act on a pair give it a body.
		/// </summary>
		public virtual void OnExcute(Jewel target_1, Jewel target_2, Action<string> _onEvent = null, Action _onComplete = null)
		{
		}

		public virtual void OnExcute(Transform target, Action<string> _onEvent = null, Action _onComplete = null)
		{
			// Forwards to the position form, so a subclass that overrides only that form also
			// covers transforms.
			OnExcute(target.position, _onEvent, _onComplete);
		}

		public virtual void OnExcute(Vector3 position, Action<string> _onEvent = null, Action _onComplete = null)
		{
			if (!root)
			{
				return;
			}
			root.SetActive(value: true);
			root.transform.SetPositionAndRotation(position, Quaternion.identity);
			// Without a body animation the root is shown and placed, but neither callback ever
			// runs.
			if (playAnimation != null)
			{
				playAnimation.StopAndPlay(animationClip, delegate
				{
					if (_onEvent != null)
					{
						_onEvent("bang");
					}
					if (BurstObject != null)
					{
						BurstObject.gameObject.SetActive(value: true);
						// When a burst exists, completion is handed to its Play instead of being
						// called here.
						BurstObject.Play(_onComplete);
					}
					else if (_onComplete != null)
					{
						_onComplete();
					}
				});
			}
		}

		/// <summary>
		/// Coroutine helper for subclasses that must be started with StartCoroutine; WaitForSeconds
		/// uses scaled time, so the delay stretches or stops with Time.timeScale.
		/// </summary>
		protected IEnumerator playTimer(float time, Action onCompleted)
		{
			yield return new WaitForSeconds(time);
			if (onCompleted != null)
			{
				onCompleted();
			}
		}
	}
}
