using UnityEngine;

/// <summary>
/// Base of the constellation stars (LargerStarObject, and SmallerStarObject on the trails between
/// them): the star sprite, its depth, its kind, and the time to wait after it blinks before the
/// next star of a sequence is lit (StarController.OnBlink).
/// </summary>
public abstract class StarObject : MonoBehaviour
{
	[SerializeField]
	private UISprite _spStar = null;

	[SerializeField]
	protected int depth = 0;

	protected eStarType starType = eStarType.eStarType_Unknown;
	public eStarType StarType { get { return starType; } }

	public float DelayTime { get; protected set; } = 0.1f;

	/// <summary>
	/// The sprite set on the prefab, else the one on the star's object (added when it has none).
	/// </summary>
	protected UISprite spStar
	{
		get
		{
			if (_spStar == null)
			{
				_spStar = GetComponent<UISprite>();
				if (_spStar == null)
				{
					_spStar = gameObject.AddComponent<UISprite>();
				}
			}
			return _spStar;
		}
	}

	public virtual void Initialze()
	{
	}

	public virtual void Reset()
	{
	}

	public virtual void Blink(bool isClear = false)
	{
	}
}
