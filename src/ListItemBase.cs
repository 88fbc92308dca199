/*
 * Base for list items chained through Prev and Next, which Awake clears.
 */
using UnityEngine;

// スクロールビューのアイテム基本クラス
public class ListItemBase : MonoBehaviour
{
	[HideInInspector]
	public ListItemBase Prev;
	[HideInInspector]
	public ListItemBase Next;

	private void Awake()
	{
		Prev = Next = null;
	}
}
