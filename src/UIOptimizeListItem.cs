/*
 * Pooled list row whose Index names the entry it shows, -1 until assigned.
 */
using UnityEngine;

public class UIOptimizeListItem : ListItemBase {
	public int Index = -1;

	public void SetIndex(int index)
	{
		if(Index != index)
		{
			Index = index;
		}
	}

	// aciveをtrue/falseにした時呼び出される。
	// ex. UIListViewの選択アイテムなどの処理に利用
	public virtual void OnSelectedItem(bool selected)
	{
	}
}
