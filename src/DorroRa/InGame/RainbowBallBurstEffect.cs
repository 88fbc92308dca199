/*
 * Plays a rainbow ball burst as three clips whose names are built once in OnAwake from
 * animationClip plus a state suffix. OnPlay plays the Start clip and gives it a callback that
 * plays Loop and sends "loop" to cdh. Stop, after stopDelayTime if one is set, calls OnStop and
 * plays End with onComplete as its callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.InGame
{
	/// <summary>
	/// Spec
	/// 
	/// ------ Animation 구성 ------
	/// 
	/// Start 애니메이션 1회 -> Loop 애니메이션 반복 -> End 애니메이션 1회 
	/// 
	/// 
	/// 1. 연출이 Start -> Loop -> End순 으로 재생된다. 
	/// 2. Loop 구간은 반복 재생한다.
	/// 3. Stop시 End 애니메이션이 재생된다.
	/// </summary>
	public class RainbowBallBurstEffect : SpecialBlockBurstEffect
	{
		public enum STATE
		{
			Start,
			Loop,
			End
		}

		[System.Serializable]
		public class Info
		{
			public STATE state;
			public string clipName;
			public Info(STATE s, string clip)
			{
				state = s;
				clipName = clip;
			}
		}

		public float burstDelayTime = 0.5f;

		private List<Info> stateInfos = new List<Info>();

		private System.Text.StringBuilder clipName = new System.Text.StringBuilder();

		protected override void OnAwake ()
		{
			base.OnAwake ();

			stateInfos.Clear();

			clipName.Remove(0, clipName.Length);
			// With animationClip "Rainbow", the names become Rainbow_Start, Rainbow_Loop and
			// Rainbow_End.
			clipName.AppendFormat("{0}_{1}", animationClip, STATE.Start.ToString());
			stateInfos.Add(new Info(STATE.Start, clipName.ToString()));

			clipName.Remove(0, clipName.Length);
			clipName.AppendFormat("{0}_{1}", animationClip, STATE.Loop.ToString());
			stateInfos.Add(new Info(STATE.Loop, clipName.ToString()));

			clipName.Remove(0, clipName.Length);
			clipName.AppendFormat("{0}_{1}", animationClip, STATE.End.ToString());
			stateInfos.Add(new Info(STATE.End, clipName.ToString()));
		}
		
		protected override void OnPlay()
		{
			loop = true;
			PlayState(STATE.Start, () => {
				PlayState(STATE.Loop, null);			
				if (cdh != null) { cdh("loop"); } 
			});
		}

		public override void Stop()
		{
			// While the object is inactive, Stop does nothing, so End is not played and onComplete
			// is not called.
			if (gameObject.activeSelf == true)
			{
				// Delays of 0.0001 seconds or less count as zero, and the effect stops at once.
				if (stopDelayTime > 0.0001f)
				{
					StartCoroutine(WaitForSeconds(stopDelayTime, () => {
						OnStop();
						PlayState(STATE.End, onComplete);
					}));
				}
				else
				{
					OnStop();
					PlayState(STATE.End, onComplete);
				}
			}
		}

		protected override void OnEvent(AnimationEvent value)
		{

		}

		private void PlayState(STATE state, System.Action onNext)
		{
			// If no Info matches or playAnimation is null, nothing plays and onNext is never
			// called.
			Info info = stateInfos.Find(info => {return (info.state == state);});
			if (info != null && playAnimation != null)
			{
				playAnimation.StopAndPlay(info.clipName, onNext, 0.0f, false);
			}
		}
	}
}
