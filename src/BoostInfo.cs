/*
 * Holds one boost as either a single typed entry with a count or a group of child BoostInfo
 * entries.
 */
using System.Collections.Generic;

public struct BoostInfo
{
	public eBoostCategory Category;

	public eBoostType BoostType;

	public int BoostCount;

	public List<BoostInfo> Items;

	public bool OnlyFunctionalEffect;

	public BoostInfo(eBoostCategory category, eBoostType boostType, int boostCount, bool onlyFuncionalEffect = false)
	{
		OnlyFunctionalEffect = onlyFuncionalEffect;
		Category = category;
		BoostType = boostType;
		BoostCount = boostCount;
		Items = null;
	}

	/// <summary>
	/// Group form: BoostType is forced to Unknown and BoostCount to 0, so only Items carries the
	/// content.
	/// </summary>
	public BoostInfo(eBoostCategory category, List<BoostInfo> items, bool onlyFuncionalEffect = false)
	{
		OnlyFunctionalEffect = onlyFuncionalEffect;
		Category = category;
		BoostType = eBoostType.Unknown;
		BoostCount = 0;
		Items = items;
	}
}
