using System;
using UnityEngine;

/// <summary>
/// 2D Toolkit helpers: alpha, fades and blinks of sprites and texts, sorting of a text with its
/// decoration copies, the sprite's name, following another animator's clip, and a sprite made
/// from a texture under Resources.
/// </summary>
public static class tk2dExtension
{
	public static void SetAlpha(this tk2dBaseSprite target, float alpha)
	{
		var c = target.color;
		c.a = alpha;
		target.color = c;
	}

	/// <summary>Sets the text's alpha and that of its decoration copies.</summary>
	public static void SetAlpha(this tk2dTextMesh target, float alpha)
	{
		var c = target.color;
		c.a = alpha;
		target.color = c;
		var deco = target.GetComponent<tk2dTextMeshDeco>();
		if (deco != null)
			deco.SetAlpha(alpha);
	}

	/// <summary>Fades from alpha 0 up to targetValue over time.</summary>
	public static void FadeIn(this tk2dBaseSprite target, float time, float targetValue = 1f)
	{
		target.SetAlpha(0f);
		LeanTween.value(target.gameObject, 0f, targetValue, time)
			.setOnUpdate((float alpha) =>
			{
				if (target != null)
					target.SetAlpha(alpha);
			});
	}

	/// <summary>Fades from the present alpha down to 0 over time.</summary>
	public static void FadeOut(this tk2dBaseSprite target, float time)
	{
		LeanTween.value(target.gameObject, target.color.a, 0f, time)
			.setOnUpdate((float alpha) =>
			{
				if (target != null)
					target.SetAlpha(alpha);
			});
	}

	/// <summary>Swings the alpha between the two values, blinkPeriod each way, until the returned action stops it.</summary>
	public static Action BlinkSprite(tk2dBaseSprite target, float blinkPeriod, float startAlpha = 0f, float endAlpha = 1f)
	{
		var tween = LeanTween.value(target.gameObject, startAlpha, endAlpha, blinkPeriod)
			.setEase(LeanTweenType.linear)
			.setLoopPingPong()
			.setOnUpdate((float alpha) =>
			{
				if (target != null)
					target.SetAlpha(alpha);
			});
		return () => LeanTween.cancel(tween.id);
	}

	/// <summary>The name of the sprite shown; null when none is.</summary>
	public static string GetSpriteName(this tk2dBaseSprite target)
	{
		var definition = target.CurrentSprite;
		return definition != null ? definition.name : null;
	}

	/// <summary>Raises a frame-sequence effect sprite so that the bottom of its image rests on its position.</summary>
	public static void AdjustPositionOfEffectSequenceSprite(this tk2dBaseSprite target)
	{
		var bounds = target.GetBounds();
		var scale = target.transform.localScale;
		target.transform.localPosition += new Vector3(0f, -bounds.min.y * scale.y, 0f);
	}

	/// <summary>Sets the text's sorting order, its decoration copies one below it.</summary>
	public static void SetSortingOrderWithDecorations(this tk2dTextMesh target, int sortingOrder)
	{
		target.SortingOrder = sortingOrder;
		if (target.GetComponent<tk2dTextMeshDeco>() == null)
			return;
		foreach (var copy in target.GetComponentsInChildren<tk2dTextMesh>(true))
		{
			if (copy != target)
				copy.SortingOrder = sortingOrder - 1;
		}
	}

	/// <summary>Plays the clip of the same name as source's current clip, from the same time, so both show the same frame.</summary>
	public static void PlaySync(this tk2dSpriteAnimator target, tk2dSpriteAnimator source)
	{
		var clip = source.CurrentClip;
		if (clip == null)
			return;
		target.PlayFrom(clip.name, source.ClipTimeSeconds);
	}

	/// <summary>Shows the texture at path (under Resources), or the one at fallbackPath when that is missing.</summary>
	public static void ApplyTexture(this tk2dSpriteFromTexture target, string path, string fallbackPath)
	{
		var texture = Resources.Load<Texture>(path);
		if (texture == null)
			texture = Resources.Load<Texture>(fallbackPath);
		if (texture == null)
			return;
		target.texture = texture;
		target.ForceBuild();
	}
}
