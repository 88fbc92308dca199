/*
 * Treats the tk2dSprites on an object's children as one group: the getters average their colors,
 * and the Apply methods set the same color or alpha on each sprite.
 */
using System;
using UnityEngine;

public class tk2dColorGrouping : MonoBehaviour
{
	public float GroupingAlpha
	{
		get
		{
			float sumCount = 0.0f;
			float summedAlpha = 0.0f;
			DoActionToChildSprites(delegate(tk2dSprite sprite)
			{
				sumCount += 1.0f;
				summedAlpha += sprite.color.a;
			});
			// The average is clamped to 1; for example, sprites with alpha 0.4 and 0.8 give 0.6.
			return Mathf.Min(1.0f, summedAlpha / sumCount);
		}
	}

	public Color GroupingColor
	{
		get
		{
			Color summedColor;

			float sumCount = 0.0f;
			summedColor.r = 0.0f;
			summedColor.g = 0.0f;
			summedColor.b = 0.0f;
			summedColor.a = 0.0f;
			DoActionToChildSprites(delegate(tk2dSprite sprite)
			{
				sumCount += 1.0f;
				summedColor.r += sprite.color.r;
				summedColor.g += sprite.color.g;
				summedColor.b += sprite.color.b;
				summedColor.a += sprite.color.a;
			});

			summedColor.r = Mathf.Min(1.0f, summedColor.r / sumCount);
			summedColor.g = Mathf.Min(1.0f, summedColor.g / sumCount);
			summedColor.b = Mathf.Min(1.0f, summedColor.b / sumCount);
			summedColor.a = Mathf.Min(1.0f, summedColor.a / sumCount);
			return summedColor;
		}
	}

	public void ApplyAlpha(float targetAlpha)
	{
		DoActionToChildSprites(delegate(tk2dSprite sprite)
		{
			sprite.SetAlpha(targetAlpha);
		});
	}

	public void ApplyColor(Color color)
	{
		DoActionToChildSprites(delegate(tk2dSprite sprite)
		{
			sprite.color = color;
		});
	}

	private void DoActionToChildSprites(Action<tk2dSprite> onAction)
	{
		// Enumerating a Transform yields only direct children, so grandchildren and the object's
		// own sprite are left out, and children without a tk2dSprite are skipped.
		foreach (Transform grandChild in transform)
		{
			tk2dSprite sprite = grandChild.gameObject.GetComponent<tk2dSprite>();
			if (null == sprite)
			{
				continue;
			}

			onAction(sprite);
		}
	}
}
