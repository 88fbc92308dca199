using System;
using UnityEngine;

/// <summary>
/// Drives an NGUI UIWrapContent over a list of a given length: its few children are reused as the list
/// scrolls, and OnRenderEvent fills a child with the list item of its index (0 based, either direction).
/// A plain object (not a component), so a serialized field of this type stays empty until Create.
/// </summary>
public class UIWrapContentHelper
{
	UIWrapContent _wrapContent;
	int _count;

	public Action<GameObject, int> OnRenderEvent;

	/// <summary>Keeps the children past the end of the list shown (and rendered with their index).</summary>
	public bool IsAlwaysActiveRenderer { get; set; }

	public static UIWrapContentHelper Create(UIWrapContent wrapContent)
	{
		var helper = new UIWrapContentHelper { _wrapContent = wrapContent };
		wrapContent.onInitializeItem = helper.OnInitializeItem;
		return helper;
	}

	/// <summary>
	/// Lays the list out anew for count items before the view is shown; the children start at startIndex
	/// (with center, around it) so that the view can be centred on that item.
	/// </summary>
	public void BeforeShowTween(int count, bool center = false, int startIndex = 0)
	{
		_count = count;
		var scrollView = ScrollView();
		bool horizontal = scrollView != null && scrollView.movement == UIScrollView.Movement.Horizontal;
		int last = Mathf.Max(0, count - 1);
		_wrapContent.minIndex = horizontal ? 0 : -last;
		_wrapContent.maxIndex = horizontal ? last : 0;

		if (scrollView != null)
			scrollView.ResetPosition();

		Transform root = _wrapContent.transform;
		int childCount = root.childCount;
		int first = center ? startIndex - childCount / 2 : startIndex;
		first = Mathf.Clamp(first, 0, Mathf.Max(0, count - childCount));
		for (int i = 0; i < childCount; i++)
		{
			int index = first + i;
			float offset = index * _wrapContent.itemSize;
			root.GetChild(i).localPosition = horizontal ? new Vector3(offset, 0f, 0f) : new Vector3(0f, -offset, 0f);
		}
		RefreshRender();
	}

	/// <summary>Renders every child again with the item it shows now.</summary>
	public void RefreshRender()
	{
		Transform root = _wrapContent.transform;
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			Vector3 p = child.localPosition;
			float along = Mathf.Abs(p.x) > Mathf.Abs(p.y) ? p.x : p.y;
			OnInitializeItem(child.gameObject, i, Mathf.RoundToInt(along / _wrapContent.itemSize));
		}
	}

	void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		int index = Mathf.Abs(realIndex);
		bool inList = index < _count;
		go.SetActive(inList || IsAlwaysActiveRenderer);
		if ((inList || IsAlwaysActiveRenderer) && OnRenderEvent != null)
			OnRenderEvent(go, index);
	}

	UIScrollView ScrollView()
	{
		var panel = _wrapContent.GetComponentInParent<UIPanel>();
		return panel != null ? panel.GetComponent<UIScrollView>() : null;
	}
}
