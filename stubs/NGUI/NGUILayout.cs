// Stand-in for NGUI (Tasharen Entertainment), global namespace: grids and tables that lay out their
// active children, scroll views (content moved against the panel's clip region, scroll bars, springing
// back within bounds), drag-scroll forwarding, wrap content (items re-used as the view scrolls, with
// onInitializeItem), centring on the nearest child, and the spring that moves a panel to a position.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public Comparison<Transform> onCustomSort;

	bool mReposition;

	// Lays the grid out again at its next update.
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public Transform GetChild(int index)
	{
		var list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	// The children taken into the layout (active ones only unless hideInactive is off), in layout order.
	public List<Transform> GetChildList()
	{
		Transform t = transform;
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
				list.Add(child);
		}
		if (sorting == Sorting.Alphabetic)
			StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal)
			StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical)
			StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (onCustomSort != null)
			StableSort(list, onCustomSort);
		return list;
	}

	internal static void StableSort(List<Transform> list, Comparison<Transform> cmp)
	{
		var indexed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; ++i)
			indexed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		indexed.Sort((a, b) => { int c = cmp(a.Value, b.Value); return c != 0 ? c : a.Key.CompareTo(b.Key); });
		for (int i = 0; i < list.Count; ++i)
			list[i] = indexed[i].Value;
	}

	protected void Start() { Reposition(); }

	protected void Update()
	{
		if (mReposition)
			Reposition();
	}

	// Cells of cellWidth by cellHeight, maxPerLine to a line (0: one line), from the top left, then moved
	// so that the pivot of the whole block sits at the grid's origin.
	public void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int maxX = 0, maxY = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int inLine = maxPerLine > 0 ? i % maxPerLine : i;
			int x = arrangement == Arrangement.Vertical ? line : inLine;
			int y = arrangement == Arrangement.Vertical ? inLine : line;
			Transform t = list[i];
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
		}
		if (pivot == UIWidget.Pivot.TopLeft)
			return;
		Vector2 po = UIWidget.PivotOffset(pivot);
		float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
		float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
		foreach (var t in list)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
		}
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected void Start() { Reposition(); }

	protected void Update()
	{
		if (mReposition)
			Reposition();
	}

	// Children in rows of `columns` (0: one row); each column as wide as its widest child, each row as
	// tall as its tallest, with the padding around every cell.
	public void Reposition()
	{
		mReposition = false;
		Transform root = transform;
		var list = new List<Transform>();
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform child = root.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
				list.Add(child);
		}
		var bounds = new Bounds[list.Count];
		var widths = new List<float>();
		var heights = new List<float>();
		for (int i = 0; i < list.Count; ++i)
		{
			bounds[i] = NGUITools.CalculateRelativeWidgetBounds(list[i], list[i], !hideInactive);
			int col = columns > 0 ? i % columns : i, row = columns > 0 ? i / columns : 0;
			while (widths.Count <= col) widths.Add(0f);
			while (heights.Count <= row) heights.Add(0f);
			widths[col] = Mathf.Max(widths[col], bounds[i].size.x);
			heights[row] = Mathf.Max(heights[row], bounds[i].size.y);
		}
		for (int i = 0; i < list.Count; ++i)
		{
			int col = columns > 0 ? i % columns : i, row = columns > 0 ? i / columns : 0;
			float x = 0f, y = 0f;
			for (int c = 0; c < col; ++c) x += widths[c] + padding.x * 2f;
			for (int r = 0; r < row; ++r) y += heights[r] + padding.y * 2f;
			Bounds b = bounds[i];
			Transform t = list[i];
			float py = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
			t.localPosition = new Vector3(x + padding.x - b.min.x, py, t.localPosition.z);
		}
	}
}

// Moves its content (the panel's transform) while the panel's clip offset moves the other way, so the
// clip region stays where it is and shows another part of the content.
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mPressed;
	protected bool mDragStarted;
	bool mIgnoreCallbacks;
	bool mListening;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null)
					mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	public bool isDragging => mPressed && mDragStarted;

	public bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted
		|| (movement == Movement.Custom && customMovement.x != 0f);
	public bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted
		|| (movement == Movement.Custom && customMovement.y != 0f);

	// The content's widgets, in this object's local space.
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mTrans = transform;
				mBounds = NGUITools.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	protected void Awake()
	{
		mTrans = transform;
		if (panel.clipping == UIDrawCall.Clipping.None)
			panel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
	}

	protected void Start()
	{
		mTrans = transform;
		if (!mListening)
		{
			mListening = true;
			if (horizontalScrollBar != null)
				EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
			if (verticalScrollBar != null)
				EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		}
		UpdateScrollbars(true);
	}

	void OnScrollBar()
	{
		if (mIgnoreCallbacks)
			return;
		mIgnoreCallbacks = true;
		try { SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false); }
		finally { mIgnoreCallbacks = false; }
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	void MoveContent(Vector3 delta)
	{
		if (mTrans == null)
			mTrans = transform;
		mTrans.localPosition = mTrans.localPosition + delta;
		Vector2 co = panel.clipOffset;
		panel.clipOffset = new Vector2(co.x - delta.x, co.y - delta.y);
	}

	public virtual void MoveRelative(Vector3 relative)
	{
		MoveContent(relative);
		UpdateScrollbars(false);
	}

	// Shows the part of the content at (x, y): 0 is the left and the top edge, 1 the right and the bottom.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
			return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			Vector2 s = panel.clipSoftness;
			left -= s.x; right += s.x; bottom -= s.y; top += s.y;
		}
		float ox = left + (right - left) * Mathf.Clamp01(x);
		float oy = top + (bottom - top) * Mathf.Clamp01(y);
		MoveContent(new Vector3(canMoveHorizontally ? clip.x - ox : 0f, canMoveVertically ? clip.y - oy : 0f, 0f));
		if (updateScrollbars)
			UpdateScrollbars(false);
	}

	// Places the content where the scroll bars say.
	public virtual void UpdatePosition()
	{
		if (mIgnoreCallbacks || (horizontalScrollBar == null && verticalScrollBar == null))
			return;
		mIgnoreCallbacks = true;
		try
		{
			mCalculatedBounds = false;
			SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
		}
		finally { mIgnoreCallbacks = false; }
		UpdateScrollbars(true);
	}

	// Scroll bar values from where the view is over the content; a bar shows (alpha 1) only when the
	// content is larger than the view along it.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds)
			mCalculatedBounds = false;
		if (horizontalScrollBar == null && verticalScrollBar == null)
			return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		bool before = mIgnoreCallbacks;
		mIgnoreCallbacks = true;
		try
		{
			if (horizontalScrollBar != null)
			{
				float view = clip.z, content = b.size.x;
				bool needed = content > view + 0.001f;
				horizontalScrollBar.alpha = needed ? 1f : 0f;
				if (needed)
					horizontalScrollBar.value = ((clip.x - view * 0.5f) - b.min.x) / (content - view);
			}
			if (verticalScrollBar != null)
			{
				float view = clip.w, content = b.size.y;
				bool needed = content > view + 0.001f;
				verticalScrollBar.alpha = needed ? 1f : 0f;
				if (needed)
					verticalScrollBar.value = (b.max.y - (clip.y + view * 0.5f)) / (content - view);
			}
		}
		finally { mIgnoreCallbacks = before; }
	}

	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	public void DisableSpring()
	{
		var sp = GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
	}

	// Brings the view back inside the content (to its top left when the content is smaller), at once or
	// with a spring. False when it was inside already.
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f)
			return false;
		Vector4 clip = panel.finalClipRegion;
		float vx = canMoveHorizontally ? ConstrainAxis(clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, b.min.x, b.max.x, true) : 0f;
		float vy = canMoveVertically ? ConstrainAxis(clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, b.min.y, b.max.y, false) : 0f;
		if (Mathf.Abs(vx) < 0.001f && Mathf.Abs(vy) < 0.001f)
			return false;
		var move = new Vector3(-vx, -vy, 0f);
		if (instant || dragEffect != DragEffect.MomentumAndSpring)
			MoveRelative(move);
		else
			SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
		return true;
	}

	// How far the view must move along one axis to lie within the content.
	static float ConstrainAxis(float viewMin, float viewMax, float contentMin, float contentMax, bool horizontal)
	{
		if (contentMax - contentMin <= viewMax - viewMin)
			return horizontal ? contentMin - viewMin : contentMax - viewMax;
		if (viewMin < contentMin)
			return contentMin - viewMin;
		if (viewMax > contentMax)
			return contentMax - viewMax;
		return 0f;
	}

	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			DisableSpring();
			return;
		}
		mPressed = false;
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None)
			RestrictWithinBounds(dragEffect == DragEffect.None);
		if (mDragStarted)
		{
			mDragStarted = false;
			onDragFinished?.Invoke();
		}
	}

	// A pointer drag by `delta` in the content's local space, while pressed.
	public void Drag(Vector2 delta)
	{
		if (!mPressed)
			return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			onDragStarted?.Invoke();
		}
		float dx = canMoveHorizontally ? (movement == Movement.Custom ? delta.x * customMovement.x : delta.x) : 0f;
		float dy = canMoveVertically ? (movement == Movement.Custom ? delta.y * customMovement.y : delta.y) : 0f;
		MoveRelative(new Vector3(dx, dy, 0f));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	UIScrollView target => scrollView != null ? scrollView : NGUITools.FindInParents<UIScrollView>(gameObject);

	protected void OnPress(bool pressed)
	{
		var sv = target;
		if (sv != null && enabled && sv.enabled)
			sv.Press(pressed);
	}

	protected void OnDrag(Vector2 delta)
	{
		var sv = target;
		if (sv != null && enabled && sv.enabled)
			sv.Drag(delta);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	// Springs the panel on the object to the local position `pos`.
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	protected void Update()
	{
		Transform t = transform;
		float delta = RealTime.deltaTime;
		Vector3 before = t.localPosition;
		Vector3 after = before + (target - before) * (1f - Mathf.Exp(-strength * delta));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done)
		{
			after = target;
			enabled = false;
		}
		t.localPosition = after;
		var panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 offset = after - before;
			Vector2 co = panel.clipOffset;
			panel.clipOffset = new Vector2(co.x - offset.x, co.y - offset.y);
		}
		var sv = GetComponent<UIScrollView>();
		if (sv != null)
			sv.UpdateScrollbars(false);
		if (done && onFinished != null)
		{
			current = this;
			try { onFinished(); }
			finally { current = null; }
		}
	}
}

// Re-uses its children as the scroll view moves: a child that leaves the view by more than half the
// children's span is moved to the other end and onInitializeItem is called with its new real index
// (position / itemSize: down and left are negative), as long as that index is within minIndex..maxIndex
// (no limit when they are equal).
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public bool cullContent = true;
	public int minIndex;
	public int maxIndex;
	public bool hideInactive;
	public OnInitializeItem onInitializeItem;

	Transform mTrans;
	UIPanel mPanel;
	UIScrollView mScroll;
	bool mHorizontal;
	bool mFirstTime = true;
	bool mListening;
	readonly List<Transform> mChildren = new List<Transform>();

	protected void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mPanel != null && !mListening)
		{
			mListening = true;
			mPanel.onClipMove += OnMove;
		}
		mFirstTime = false;
	}

	void OnMove(UIPanel panel) { WrapContent(); }

	bool CacheScrollView()
	{
		mTrans = transform;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
		if (mScroll == null)
			return false;
		if (mScroll.movement == UIScrollView.Movement.Horizontal)
			mHorizontal = true;
		else if (mScroll.movement == UIScrollView.Movement.Vertical)
			mHorizontal = false;
		else
			return false;
		return true;
	}

	void CollectChildren()
	{
		mChildren.Clear();
		for (int i = 0; i < mTrans.childCount; ++i)
		{
			Transform t = mTrans.GetChild(i);
			if (hideInactive && !t.gameObject.activeInHierarchy)
				continue;
			mChildren.Add(t);
		}
	}

	// Children in the order of their place along the scroll axis, then laid out from the origin.
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView())
			return;
		CollectChildren();
		if (mHorizontal)
			UIGrid.StableSort(mChildren, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else
			UIGrid.StableSort(mChildren, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions();
	}

	// Children in name order, then laid out from the origin; with resetPosition the scroll view first
	// goes back to its start.
	public void SortAlphabetically(bool resetPosition = false)
	{
		if (!CacheScrollView())
			return;
		if (resetPosition)
			mScroll.ResetPosition();
		CollectChildren();
		UIGrid.StableSort(mChildren, (a, b) => string.CompareOrdinal(a.name, b.name));
		ResetChildPositions();
	}

	void ResetChildPositions()
	{
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	public void WrapContent()
	{
		if (mPanel == null || mTrans == null)
		{
			if (!CacheScrollView())
				return;
		}
		if (mChildren.Count == 0)
			return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		Vector3 c0 = mTrans.InverseTransformPoint(corners[0]), c2 = mTrans.InverseTransformPoint(corners[2]);
		Vector3 center = (c0 + c2) * 0.5f;
		bool allWithinRange = true;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			if (t == null)
				continue;
			Vector3 pos = t.localPosition;
			float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
			float shift = distance < -extents ? extents * 2f : distance > extents ? -extents * 2f : 0f;
			if (shift == 0f)
			{
				if (mFirstTime)
					UpdateItem(t, i);
				continue;
			}
			if (mHorizontal) pos.x += shift; else pos.y += shift;
			int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
			if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
			{
				t.localPosition = pos;
				UpdateItem(t, i);
			}
			else
				allWithinRange = false;
		}
		mScroll.restrictWithinPanel = !allWithinRange;
	}

	void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null)
			return;
		Vector3 p = item.localPosition;
		int realIndex = Mathf.RoundToInt((mHorizontal ? p.x : p.y) / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}

// Springs the scroll view so that the child nearest to the view's centre sits in it, then calls onCenter.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject => mCenteredObject;

	protected void Start() { Recenter(); }
	protected void OnEnable() { if (mScrollView != null) Recenter(); }

	void OnDragFinished()
	{
		if (enabled)
			Recenter();
	}

	public void Recenter()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
				return;
			mScrollView.onDragFinished += OnDragFinished;
		}
		Transform trans = transform;
		UIPanel panel = mScrollView.panel;
		Vector3[] corners = panel.worldCorners;
		Vector3 center = (corners[0] + corners[2]) * 0.5f;
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
				continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		CenterOn(closest, center);
	}

	public void CenterOn(Transform target)
	{
		if (mScrollView == null)
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView == null)
			return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		CenterOn(target, (corners[0] + corners[2]) * 0.5f);
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target == null || mScrollView == null)
			return;
		Transform panelTrans = mScrollView.transform;
		mCenteredObject = target.gameObject;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
		if (!mScrollView.canMoveHorizontally) offset.x = 0f;
		if (!mScrollView.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(mScrollView.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		onCenter?.Invoke(mCenteredObject);
	}
}
