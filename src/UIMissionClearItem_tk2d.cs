/*
 * Clear-mission panel drawn with tk2d. On init, it hands its count text and icon to the base
 * class, shows the count and picks an icon sprite from the mission type and category. Each count
 * update first runs the base drop check and then writes the number.
 */
using System.Text;
using UnityEngine;

public class UIMissionClearItem_tk2d : UIMissionBase
{
	[SerializeField]
	protected tk2dSprite _sprite;

	[SerializeField]
	protected tk2dTextMesh _count;

	/// <summary>
	/// Reused for each icon name and cleared before every build.
	/// </summary>
	private StringBuilder spriteName = new StringBuilder();

	public override void OnInit(MissionType missionType, int category = -1)
	{
		base.OnInit(missionType, category);
		this.cso = this._count.gameObject;
		this.csp = this._sprite.transform;
		this.SetActiveCount(true);
		this.OnSetIcon(missionType, category);
	}

	/// <summary>
	/// The sprite name is built from the prefix, the type and a category suffix. BlockClear uses
	/// category + 1, so category 0 gives "missionIcon_BlockClear_1" with the default prefix.
	/// HyperClear and CakeMove use the category cast to an enum, by that enum's name. EggClear uses
	/// the raw number, and all other types have no suffix.
	/// </summary>
	protected virtual void OnSetIcon(MissionType missionType, int category = -1)
	{
		this.spriteName.Remove(0, this.spriteName.Length);
		switch (missionType)
		{
		case MissionType.BlockClear:
			this.spriteName.AppendFormat("{0}_{1}_{2}", this.missionIconPrefix, missionType.ToString(), (category + 1).ToString());
			break;
		case MissionType.HyperClear:
			this.spriteName.AppendFormat("{0}_{1}_{2}", this.missionIconPrefix, missionType.ToString(), ((HyperCategory)category).ToString());
			break;
		case MissionType.CakeMove:
			this.spriteName.AppendFormat("{0}_{1}_{2}", this.missionIconPrefix, missionType.ToString(), ((Equipment)category).ToString());
			break;
		case MissionType.EggClear:
			this.spriteName.AppendFormat("{0}_{1}_{2}", this.missionIconPrefix, missionType.ToString(), category);
			break;
		default:
			this.spriteName.AppendFormat("{0}_{1}", this.missionIconPrefix, missionType.ToString());
			break;
		}
		if (this._sprite != null)
		{
			this._sprite.SetSprite(this.spriteName.ToString());
		}
	}

	protected override void OnSetCount(int count)
	{
		// The base call runs first because it compares against the previous count before storing
		// the new one.
		base.OnSetCount(count);
		if (this._count != null)
		{
			this._count.text = count.ToString();
		}
	}
}
