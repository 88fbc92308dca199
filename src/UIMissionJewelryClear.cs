/*
 * Jewelry mission panel that sets its icon to the jewelry block sprite and shows a count written
 * through the Count setter.
 */
using UnityEngine;

public class UIMissionJewelryClear : UIMissionBase
{
	[SerializeField]
	private tk2dSprite _sprite;

	[SerializeField]
	private tk2dTextMesh _count;

	public GameObject CountObject
	{
		get
		{
			return this._count.gameObject;
		}
	}

	public Transform IconTransform
	{
		get
		{
			return this._sprite.transform;
		}
	}

	public int Count
	{
		set
		{
			this._count.text = value.ToString();
		}
	}

	public void Init()
	{
		this._sprite.SetSprite(Momo.SpriteNames.Block.Jewelry);
		this._count.gameObject.SetActive(true);
	}
}
