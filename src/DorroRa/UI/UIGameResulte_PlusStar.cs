/*
 * Result-screen panel that shows how many stars are gained. Appear reveals the panel with its
 * count and stores a callback. EventPlusStar fires that callback: at once when there is no appear
 * animation, otherwise only when something calls EventPlusStar later. Init hides the panel and
 * drops any stored callback.
 */
using System;
using UnityEngine;

namespace DorroRa.UI
{
	public class UIGameResulte_PlusStar : MonoBehaviour
	{
		public Animation appearAnimation;

		public Animation starAnimation;

		public UILabel Label_Count;

		private Action onEventPlusStarStart_CallBack;

		public void Init()
		{
			this.onEventPlusStarStart_CallBack = null;
			base.gameObject.SetActive(false);
		}

		private void SetPointCount(int count)
		{
			if (this.Label_Count != null)
			{
				this.Label_Count.text = count.ToString();
			}
		}

		public void Appear(int count, Action onEventPlusStarStart = null)
		{
			AudioController.Play(AudioNames.InGame.UI_SlideFast);
			base.gameObject.SetActive(true);
			this.SetPointCount(count);
			// Replaces any callback left from an earlier Appear.
			this.onEventPlusStarStart_CallBack = onEventPlusStarStart;
			if (this.appearAnimation != null)
			{
				this.appearAnimation.Play();
			}
			else
			{
				this.EventPlusStar();
			}
		}

		public void UpdateCount(int count)
		{
			if (this.starAnimation != null)
			{
				this.starAnimation.Play();
			}
		}

		public void EventPlusStar()
		{
			if (this.onEventPlusStarStart_CallBack != null)
			{
				this.onEventPlusStarStart_CallBack();
			}
		}
	}
}
