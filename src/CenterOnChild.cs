/*
 * Supplies this object's UIOptimizeScrollView component, or null when absent, as its scroll view.
 */
using UnityEngine;

public class CenterOnChild : UICenterOnChild {
	public virtual UIScrollView GetScrollView()
	{
		return gameObject.GetComponent<UIOptimizeScrollView>();
	}
}
