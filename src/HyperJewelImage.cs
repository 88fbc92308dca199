/*
 * Drives the glow overlay and looping idle effect drawn over a special jewel sprite.
 * SetSpecialBlock chooses the block sprite, glow image and idle effect prefab from the hyper
 * category. SetHyper then shows the glow, and PlayEffect takes the idle effect from the stage's
 * shared flyweight pool and parents it under glowEffectRoot. currentHyper remembers the last
 * category, so the idle effect is replaced only when the category changes. SetNormal hides all of
 * it and resets the category to Normal, and Hide reapplies the jewel's look when the glow root
 * comes back.
 */
using System;
using Momo;
using UnityEngine;

public class HyperJewelImage : MonoBehaviour
{
	public GameObject glowEffectRoot;

	public tk2dSprite glowEffectImage;

	private Flyweights flyweights;

	private MomoEffectBase idleEffect;

	private tk2dSpriteAnimator spriteAnimator;

	/// <summary>
	/// Last category applied, compared with the incoming one to decide whether the running idle
	/// effect is stopped and replaced.
	/// </summary>
	private HyperCategory currentHyper;

	private string idleFxName;

	public void SetEffectLayer(int order)
	{
		if (glowEffectImage != null)
		{
			// The glow sits one order above the base sprite, and the idle effect offsets its own
			// sprites from their starting orders by the same value.
			glowEffectImage.SortingOrder = order + 1;
		}
		if (idleEffect != null)
		{
			idleEffect.SetSortingOrder(order);
		}
	}

	public void SetNormal()
	{
		if (glowEffectRoot != null)
		{
			glowEffectRoot.SetActive(false);
		}
		if (glowEffectImage != null)
		{
			glowEffectImage.gameObject.SetActive(false);
		}
		if (idleEffect != null)
		{
			idleEffect.Stop();
		}
		if (spriteAnimator != null)
		{
			spriteAnimator.Stop();
		}
		currentHyper = HyperCategory.Normal;
	}

	private void SetHyper(string glowImage, HyperCategory hyperCategory)
	{
		if (glowEffectRoot != null)
		{
			glowEffectRoot.SetActive(true);
		}
		if (glowEffectImage != null)
		{
			// An empty glow name, as in the rainbow case, hides the glow image.
			glowEffectImage.gameObject.SetActive(!glowImage.IsNullOrEmpty());
			glowEffectImage.SetSprite(glowImage);
		}
		// If the category is unchanged the idle effect keeps running, so reapplying the same look
		// doesn't restart it.
		if (idleEffect != null && currentHyper != hyperCategory)
		{
			idleEffect.Stop();
		}
		if (spriteAnimator != null)
		{
			spriteAnimator.Stop();
		}
	}

	public void Hide(bool hide, Jewel jewel)
	{
		if (!(glowEffectRoot == null))
		{
			// When the root is inactive, it is shown again only after the jewel's sprite, category
			// and hyper state are reapplied, because hiding went through SetNormal and stopped the
			// effects.
			if (!hide && !glowEffectRoot.activeSelf)
			{
				SetSpecialBlock(jewel, jewel.sprite, jewel.category, jewel.hyperCategory);
			}
			if (glowEffectRoot != null)
			{
				glowEffectRoot.SetActive(!hide);
			}
			if (hide)
			{
				SetNormal();
			}
		}
	}

	private MomoEffectBase PlayMomoEffect(string prefabName, Quaternion rot, Action onComplete)
	{
		// The completion callback below returns the object to this same pool.
		flyweights = StageObject.flyweights;
		GameObject effectObject = (GameObject)flyweights.Acquire(prefabName);
		if (null == effectObject)
		{
			Logger.LogError("[HyperJewelImage/PlayMomoEffect]FAILED - " + prefabName);
			return null;
		}
		// Parenting to glowEffectRoot makes the effect follow the glow root and disappear with it.
		effectObject.transform.parent = glowEffectRoot.transform;
		effectObject.transform.localPosition = Vector3.zero;
		effectObject.transform.localScale = Vector3.one;
		MomoEffectBase effect = effectObject.GetComponent<MomoEffectBase>();
		if (effect != null)
		{
			effect.SetRotation(rot);
			effect.Play(delegate
			{
				flyweights.Release(effectObject);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
		return effect;
	}

	public void SetSpecialBlock(Jewel jewel, tk2dBaseSprite sprite, Category category, HyperCategory hyperCategory, bool withIdleFx = true)
	{
		SetSpecialBlock(sprite, category, hyperCategory, withIdleFx);
	}

	private void PlayEffect(string effectName, Quaternion rot, Category category, bool newPlay = true)
	{
		// With newPlay, any current idle effect is stopped and dropped; without it, an existing
		// one is kept and only recolored.
		if (newPlay)
		{
			if (idleEffect != null)
			{
				idleEffect.Stop();
			}
			idleEffect = null;
		}
		if (idleEffect == null)
		{
			idleEffect = PlayMomoEffect(effectName, rot, delegate
			{
				// Cleared when the effect finishes, so the next call acquires a fresh one.
				idleEffect = null;
			});
		}
		if (idleEffect != null)
		{
			idleEffect.SetColor(category.HyperBlockFxColor());
		}
	}

	public void SetSpecialBlock(tk2dBaseSprite sprite, Category category, HyperCategory hyperCategory, bool withIdleFx = true)
	{
		spriteAnimator = sprite.gameObject.GetComponent<tk2dSpriteAnimator>();
		// Sprite numbers are the category value plus one, e.g., category value 2 formats sprite
		// number 3.
		int spriteNumber = (int)(category + 1);
		switch (hyperCategory)
		{
		case HyperCategory.I:
			SetHyper(string.Empty, hyperCategory);
			// Rainbow has no glow image and plays an animated ball if the sprite has an animator,
			// otherwise it sets a static sprite.
			if (spriteAnimator != null)
			{
				spriteAnimator.Play(SpriteNames.Block.RainbowBall);
			}
			else
			{
				sprite.SetSprite(SpriteNames.Block.Rainbow);
			}
			idleFxName = PrefabNames.Effect.eff_skillblock_rainbow_idle;
			break;
		case HyperCategory.FourAsc:
			sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix));
			SetHyper(string.Format(SpriteNames.Block.SpecialBlockIdleEffectFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix), hyperCategory);
			idleFxName = PrefabNames.Effect.eff_skillblock_rocket_idle;
			break;
		case HyperCategory.FourDsc:
			sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix));
			SetHyper(string.Format(SpriteNames.Block.SpecialBlockIdleEffectFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix), hyperCategory);
			idleFxName = PrefabNames.Effect.eff_skillblock_rocket_idle;
			break;
		case HyperCategory.FourVrt:
			sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix));
			SetHyper(string.Format(SpriteNames.Block.SpecialBlockIdleEffectFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix), hyperCategory);
			idleFxName = PrefabNames.Effect.eff_skillblock_rocket_idle;
			break;
		case HyperCategory.TargetBall:
			sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, spriteNumber, SpriteNames.Block.HyperTargetBallPostfix));
			SetHyper(string.Format(SpriteNames.Block.SpecialBlockIdleEffectFormat, spriteNumber, SpriteNames.Block.HyperTargetBallPostfix), hyperCategory);
			idleFxName = PrefabNames.Effect.eff_skillblock_target_idle;
			break;
		case HyperCategory.BoomBall:
			sprite.SetSprite(string.Format(SpriteNames.Block.SpecialBlockFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix));
			SetHyper(string.Format(SpriteNames.Block.SpecialBlockIdleEffectFormat, spriteNumber, SpriteNames.Block.Hyper4VrtPostfix), hyperCategory);
			idleFxName = PrefabNames.Effect.eff_skillblock_bomb_idle;
			break;
		// P, like any unlisted category, falls back to the plain look with no idle effect and
		// currentHyper set to Normal.
		case HyperCategory.P:
			withIdleFx = false;
			hyperCategory = HyperCategory.Normal;
			SetNormal();
			Logger.LogError("[MomoExtension/SetSpriteFromJewel]It needs to restore HyperCategory P");
			break;
		default:
			withIdleFx = false;
			hyperCategory = HyperCategory.Normal;
			SetNormal();
			break;
		}
		if (withIdleFx)
		{
			// Passes whether the category changed, so the same category keeps its running idle
			// effect.
			PlayEffect(idleFxName, hyperCategory.GetHyperRotation(), category, currentHyper != hyperCategory);
		}
		currentHyper = hyperCategory;
		// Layering comes last, so a newly acquired idle effect also gets the sprite's order.
		SetEffectLayer(sprite.SortingOrder);
	}
}
