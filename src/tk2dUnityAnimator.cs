/*
 * Rebuilds a tk2d sprite when its rendered values change. A tk2dClippedSprite, if present, is
 * rebuilt when its color or clip rect differs from the last value seen; otherwise a tk2dSprite is
 * rebuilt when its color changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dUnityAnimator : MonoBehaviour
{
	private bool _useClippedSprite;
	private tk2dClippedSprite _clippedSprite;
	private tk2dSprite _sprite;
	private Rect _prevRect;
	/// <summary>
	/// These fields start at default values, so the first LateUpdate rebuilds unless the color is
	/// all zero (and, for a clipped sprite, the clip rect is zero too).
	/// </summary>
	private Color _prevColor;
	private bool _needsRebuild;

	private void OnDestroy()
	{
		_clippedSprite = null;
		_sprite = null;
	}

	private void OnEnable()
	{
		_clippedSprite = GetComponent<tk2dClippedSprite>();
		if (_clippedSprite != null)
		{
			_useClippedSprite = true;
		}
		else
		{
			_sprite = GetComponent<tk2dSprite>();
		}
	}

	private void LateUpdate()
	{
		if (_useClippedSprite)
		{
			if (_clippedSprite)
			{
				if (_prevColor != _clippedSprite.color)
				{
					_prevColor = _clippedSprite.color;
					_needsRebuild = true;
				}

				if (_prevRect != _clippedSprite.ClipRect)
				{
					_prevRect = _clippedSprite.ClipRect;
					_needsRebuild = true;
				}

				if (_needsRebuild)
				{
					_clippedSprite.Build();
					_needsRebuild = false;
				}
			}
		}
		else if(_sprite)
		{
			if(_prevColor != _sprite.color)
			{
				_prevColor = _sprite.color;
				_sprite.Build();
			}
		}
	}
}
