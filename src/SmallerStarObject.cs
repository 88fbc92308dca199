using UnityEngine;

/// <summary>
/// One small star of a trail between two constellation stars: dark until both ends have a medal,
/// lit once it blinks.
/// </summary>
public class SmallerStarObject : StarObject
{
	private bool _isLit = false;
	public bool IsLit { get { return _isLit; } }

	private void Awake()
	{
		starType = eStarType.eStarType_SmallerStarObject;
	}

	public void Init(bool isLit)
	{
		starType = eStarType.eStarType_SmallerStarObject;
		_isLit = isLit;
		spStar.depth = depth;
		ApplyColor();
	}

	public override void Reset()
	{
		_isLit = false;
		ApplyColor();
	}

	public override void Blink(bool isClear = false)
	{
		// A blink from the clear sequence lights the trail star; a plain blink shows its state.
		if (isClear)
		{
			_isLit = true;
		}
		ApplyColor();
	}

	private void ApplyColor()
	{
		// Same colours as a larger star without and with a medal.
		spStar.color = _isLit ? Color.white : Color.black;
	}
}
