/*
 * Caches child tk2dSprites, inactive ones included, with their starting sorting orders on Awake,
 * so callers can toggle, fade, or offset all sprites while keeping their relative layering.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseHoldImage : MonoBehaviour
{
	tk2dSprite[] spriteList;
	List<int> originSortingOrders = new List<int>();

	void Awake ()
	{
		spriteList = this.gameObject.GetComponentsInChildren<tk2dSprite> (true);

		originSortingOrders.Clear ();

		foreach (tk2dSprite spriteInfo in spriteList) {
			originSortingOrders.Add (spriteInfo.SortingOrder);
		}
	}

	public void SetActive (bool active)
	{
		this.gameObject.SetActive (active);
	}

	public void SetAlpha (float alpha)
	{
		foreach (tk2dSprite spriteInfo in spriteList) {
			spriteInfo.SetAlpha (alpha);
		}
	}

	public void SetSortingOrder (int order)
	{
		for (int i = 0; i < spriteList.Length; i++) {
			// Both lists align by index from Awake, so offset 10 turns starting orders 0 and 2
			// into 10 and 12.
			spriteList [i].SortingOrder = order + originSortingOrders [i];
		}
	}
}
