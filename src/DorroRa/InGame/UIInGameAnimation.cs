/*
 * Plays the in-game UI body's ready, entry and Momo entry clips through a PlayAnimation wrapper
 * built once in Awake. Each call stops whatever is playing, starts its clip and passes the
 * optional finish callback on. Calls made before Awake has run do nothing.
 */
using DorroRa.InGame;
using System;
using UnityEngine;

namespace DorroRa.InGame
{
	public class UIInGameAnimation : MonoBehaviour
	{
		public Animation bodyAnimation;

		private PlayAnimation bodyPlay;

		private void Awake()
		{
			if (this.bodyPlay == null)
			{
				this.bodyPlay = new PlayAnimation(this.bodyAnimation);
			}
		}

		public void Ready(Action onFinished = null)
		{
			Logger.Log.Invoke("UI Ready");
			if (this.bodyPlay != null)
			{
				this.bodyPlay.StopAndPlay("Anim_IngameUI_Ready", onFinished, 0f, false);
			}
		}

		public void In(Action onFinished = null)
		{
			Logger.Log.Invoke("UI In");
			if (this.bodyPlay != null)
			{
				this.bodyPlay.StopAndPlay("Anim_IngameUI_In", onFinished, 0f, false);
			}
		}

		public void MomoIn(Action onFinished = null)
		{
			if (this.bodyPlay != null)
			{
				this.bodyPlay.StopAndPlay("Anim_IngameUI_Momo_In", onFinished, 0f, false);
			}
		}
	}
}
