/*
 * Boost item effect that plays an animation. SetBoostItem applies the category and hyper look to
 * itemSprite without an idle effect, keeps the returned HyperJewelImage and stores an action run
 * on each animation event. Stopping calls SetNormal on that image.
 */
using System;
using Momo;
using UnityEngine;

public class MomoEffect_BoostItem : MomoEffect_UnityAnimation
{
	public tk2dSprite itemSprite;

	private Action onEvent;

	private HyperJewelImage jewelHyper;

	public void SetBoostItem(Category category, HyperCategory hyper, Action onAction)
	{
		jewelHyper = itemSprite.SetSpecialBlock(category, hyper, false);
		onEvent = onAction;
	}

	protected override void OnEvent(AnimationEvent value)
	{
		if (onEvent != null)
		{
			onEvent();
		}
	}

	protected override void OnStop()
	{
		base.OnStop();
		if (jewelHyper != null)
		{
			jewelHyper.SetNormal();
		}
	}
}
