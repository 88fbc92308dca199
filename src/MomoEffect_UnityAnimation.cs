/*
 * Plays a named clip on a legacy Animation. OnPlay sets loop so the base class schedules no timed
 * Stop, and hands Stop to PlayAnimation as its callback. Animation events go to OnEvent, which
 * passes each event's string parameter to the callback given to Play.
 */
using DorroRa.InGame;
using UnityEngine;

public class MomoEffect_UnityAnimation : MomoEffectBase
{
	public Animation bodyAnimation;

	public string animationClip;

	protected PlayAnimation playAnimation;

	protected PlayAnimationEvent playAnimationEvent;

	public float GetAnimationLength()
	{
		return playAnimation.GetAnimationLength(animationClip);
	}

	protected override void OnAwake()
	{
		if (bodyAnimation != null)
		{
			playAnimation = new PlayAnimation(bodyAnimation);
			playAnimationEvent = bodyAnimation.GetComponent<PlayAnimationEvent>();
			if (playAnimationEvent != null)
			{
				playAnimationEvent.onEvent = OnEvent;
			}
		}
	}

	protected override void OnPlay()
	{
		loop = true;
		if (playAnimation != null)
		{
			playAnimation.StopAndPlay(animationClip, Stop);
		}
	}

	protected virtual void OnEvent(AnimationEvent value)
	{
		if (cdh != null)
		{
			cdh(value.stringParameter);
		}
	}
}
