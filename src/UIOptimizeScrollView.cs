/*
 * Scrolls a grid of ItemCount entries while keeping only enough item objects to cover the view
 * plus one line. Init builds that pool from TemplatePrefab, links the items through Prev and Next
 * in list order, and has the ChangeIndexDelegate fill each item for its index. Two hidden template
 * copies sit at the first and last grid cells, so the scroll bounds span the full content. Each
 * scroll step calls UpdateCurrentPosition, which rotates a line of items between the ends,
 * renumbers the pool contiguously, refills the items that changed and places them by Index.
 */
using System.Collections.Generic;
using UnityEngine;
using CLogger = Calsatro.Logger.Logger;

public class UIOptimizeScrollView : UIScrollView
{
	/// <summary>
	/// Vertical scrolls up and down with LineCount columns; Horizontal scrolls sideways with
	/// LineCount rows.
	/// </summary>
	public EArrangement Arrangement;
	public float CellWidth;
	public float CellHeight;
	public int LineCount;
	public GameObject TemplatePrefab;

	public delegate void ChangeIndexDelegate(UIOptimizeListItem item, int index);
	public delegate void SaveIndexDelegate(UIOptimizeListItem item, int index);
	/// <summary>
	/// Total number of data entries; the pool in mList usually holds fewer.
	/// </summary>
	private int ItemCount;
	private ChangeIndexDelegate mCallback;
	private SaveIndexDelegate mSaveCallback;
	private Transform mFirstTemplate;
	private Transform mLastTemplate;
	private int mMinShowCount;
	/// <summary>
	/// Head and Tail are the first and last pooled items, null when the pool is empty.
	/// </summary>
	private UIOptimizeListItem Head { get { return mList.Count > 0 ? mList[0] : null; } }
	private UIOptimizeListItem Tail { get { return mList.Count > 0 ? mList[mList.Count - 1] : null; } }
	// 横に並べる数
	private int maxCol
	{
		get
		{
			if(Arrangement == EArrangement.Vertical)
				return LineCount;
			// Columns needed to cover the clip width, rounded up; width 600 with CellWidth 250
			// gives 3.
			return Mathf.CeilToInt(panel.finalClipRegion.z / CellWidth);
		}
	}
	// 縦に並べる数
	private int maxRow
	{
		get
		{
			if( Arrangement== EArrangement.Vertical)
				return Mathf.CeilToInt(panel.finalClipRegion.w / CellHeight);
			return LineCount;
		}
	}
	public enum EArrangement
	{
		Vertical,
		Horizontal,
	}
	/// <summary>
	/// Pooled items in display order with the lowest Index first; their Prev and Next links follow
	/// this order.
	/// </summary>
	public List<UIOptimizeListItem> mList = new List<UIOptimizeListItem>();

	/// <summary>
	/// Content position at Init; scroll offsets are measured from it.
	/// </summary>
	private Vector3 mFirstPosition = Vector3.zero;
	/// <summary>
	/// Offset from the previous update, used to tell the scroll direction.
	/// </summary>
	private Vector3 mPrevPosition = Vector3.zero;

	/// <summary>
	/// ビューから計算されるエリアを返します
	/// </summary>
	public override Bounds bounds
	{
		get
		{
			// Computed from the two templates instead of the pooled items, so the bounds also
			// cover rows that have no object.
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = CalculateRelativeWidgetBounds2(mTrans, mFirstTemplate, mLastTemplate);
			}
			return mBounds;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int count, ChangeIndexDelegate callback, SaveIndexDelegate savecallback = null)
	{
		mCallback = callback;
		mSaveCallback = savecallback;
		mFirstPosition = mTrans.localPosition;
		mPrevPosition = mTrans.localPosition;
		ItemCount = count;
		// RemoveAll destroys any earlier pool but keeps the templates, which SetTemplate then
		// moves for the new count.
		RemoveAll();
		SetTemplate(count);

		if(Arrangement == EArrangement.Vertical)
		{
			// One extra line covers a row that is partly scrolled out. Example: LineCount 3, clip
			// height 500 and CellHeight 100 give maxRow 5 and a pool of 3 × 6 = 18.
			mMinShowCount = maxCol * (maxRow + 1);
		}
		else
		{
			mMinShowCount = (maxCol + 1) * maxRow;
		}
		int showCount = Mathf.Min(count, mMinShowCount);

		GameObject obj = null;
		UIOptimizeListItem prev = null;
		for (int i = 0; i < showCount; i++)
		{
			obj = NGUITools.AddChild( gameObject, TemplatePrefab );
			// Adds a drag handler aimed at this view when the prefab lacks one, so dragging an
			// item scrolls the list.
			if( obj.GetComponent<UIDragScrollView>() == null )
			{
				obj.AddComponent<UIDragScrollView>().scrollView = this;
			}
			UIOptimizeListItem item = obj.GetComponent<UIOptimizeListItem>();
			item.SetIndex(i);
			mList.Add(item);
			item.Prev = prev;
			item.Next = null;
			if(prev != null)
				prev.Next = item;
			prev = item;
			// The callback fills each item for its index; UpdatePosition then places all of them.
			mCallback(item, i);
		}
		UpdatePosition();
	}

	// ビューを移動(スクロール)する。
	public override void MoveRelative(Vector3 relative)
	{
		base.MoveRelative(relative);
		// Both scroll entry points recycle items after the base class has moved the content.
		UpdateCurrentPosition();
	}
	
	// ビューを移動(スクロール)する。
	public override void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		base.SetDragAmount(x, y, updateScrollbars);
		UpdateCurrentPosition();
	}

	public void TailToHead()
	{
		// Moves one line: maxCol items when vertical, maxRow when horizontal. Only links and list
		// order change; the caller renumbers afterwards.
		int count = Arrangement == EArrangement.Vertical ? maxCol : maxRow;
		for(int i=0;i<count;i++)
		{
			UIOptimizeListItem tail = Tail;
			// 安全のため
			if (tail == null) return;

			// A one-item pool has nothing to rotate.
			if (tail == Head) return;

			if(tail.Prev != null)
			{
				tail.Prev.Next = null;
			}
			tail.Next = Head;
			tail.Prev = null;
			Head.Prev = tail;

			mList.RemoveAt(mList.Count - 1);
			mList.Insert(0, tail);
		}
	}

	public void HeadToTail()
	{
		// The reverse of TailToHead, moving one line from the front to the back.
		int count = Arrangement == EArrangement.Vertical? maxCol : maxRow;
		for (int i = 0; i < count; i++)
		{
			UIOptimizeListItem head = Head;

			// 安全のため
			if (head == null) return;

			if (head == Tail) return;

			head.Next.Prev = null;
			head.Next = null;
			head.Prev = Tail;
			Tail.Next = head;

			mList.RemoveAt(0);
			mList.Insert(mList.Count, head);
		}
	}

	// テンプレートの位置調整
	private void SetTemplate(int count)
	{
		// templateを子供においておく
		if (mFirstTemplate == null)
		{
			GameObject obj = NGUITools.AddChild( gameObject, TemplatePrefab );
			obj.SetActive(false);
			mFirstTemplate = obj.transform;
			mFirstTemplate.name = "first rect";			
		}
		if (mLastTemplate == null)
		{
			GameObject obj = NGUITools.AddChild( gameObject, TemplatePrefab );
			obj.SetActive(false);
			mLastTemplate = obj.transform;
			mLastTemplate.name = "last rect";
		}

		// ソート方法が縦に並べるなら、必然的にスクロールバーも縦->最初のTemplateは左上
		float startL = panel.baseClipRegion.x - (panel.baseClipRegion.z - CellWidth) * 0.5f;
		// startL and startT lie half a cell inside the left and top clip edges, with startT raised
		// by half the vertical softness. Example: a clip centred at 0 with width 600 and CellWidth
		// 200 gives startL -200; height 500 with CellHeight 100 and no softness gives startT 200.
		float startT = panel.baseClipRegion.y + (panel.baseClipRegion.w - CellHeight + panel.clipSoftness.y) * 0.5f;
		if(Arrangement == EArrangement.Vertical)
		{
			//positions rect corners
			mFirstTemplate.localPosition = new Vector3(startL, startT, 0);
			//mLastTemplate modify CellHeight ,because centerR error
			if(count % LineCount != 0)
			{
				// The last template sits in the last column of the final row. With LineCount 3,
				// count 7 gives row 7 / 3 = 2 and count 6 gives (6 - 3) / 3 = 1, the last row in
				// both cases.
				mLastTemplate.localPosition = new Vector3(startL + (LineCount - 1) * CellWidth, startT - CellHeight * (count / LineCount), 0);
			}
			else
			{
				mLastTemplate.localPosition = new Vector3(startL + (LineCount - 1) * CellWidth, startT - CellHeight * ((count - LineCount) / LineCount), 0);
			}
		}
		else
		{
			//positions rect corners
			mFirstTemplate.localPosition = new Vector3(startL, startT, 0);
			// The horizontal layout applies the same rule to columns, with the last template in
			// the bottom row.
			if(count % LineCount != 0)
			{
				mLastTemplate.localPosition = new Vector3(startL + CellWidth * (count / LineCount), startT - (LineCount - 1) * CellHeight, 0);
			}
			else
			{
				mLastTemplate.localPosition = new Vector3(startL + CellWidth * ((count - LineCount) / LineCount), startT - (LineCount - 1) * CellHeight, 0);
			}
		}
		// Bounds are refreshed at once, so the new content size applies without waiting for the
		// lazy getter.
		mCalculatedBounds = true;
		mBounds = CalculateRelativeWidgetBounds2(mTrans, mFirstTemplate, mLastTemplate);
	}

	// 現在の表示を更新する
	public void UpdateCurrentPosition()
	{
		Vector3 relative = mFirstPosition - mTrans.localPosition;

		if(Arrangement == EArrangement.Vertical)
		{
			bool down = relative.y > mPrevPosition.y;
			// Content moving up makes relative.y more negative, so -relative.y is the distance
			// scrolled toward later rows.
			int col = maxCol;
			if(down)
			{
				int maxIndex = Mathf.Max(ItemCount - col, 0);
				// First index of the top visible row. Example: CellHeight 100, 3 columns and 250
				// scrolled give row 2 and headIndex 6; the clamp keeps it between 0 and ItemCount
				// minus one line.
				int headIndex = (int)(-relative.y / CellHeight) * col;
				headIndex = Mathf.Clamp(headIndex, 0, maxIndex);

				// The pool starts below the needed row, so the back line moves to the front and
				// the pool is renumbered from headIndex.
				if(Head != null && Head.Index > headIndex && headIndex <= ItemCount - mList.Count )
				{
					TailToHead();
					SetIndexHeadtoTail(headIndex);
					UpdatePosition();
				}
			}
			else
			{
				// Last index of the lowest row touching the bottom clip edge. Example: 250
				// scrolled, clip height 500, CellHeight 100 and 3 columns give ceil(7.5) = 8 and 8
				// × 3 - 1 = 23, so an 18-item pool is renumbered from 23 - 17 = 6.
				int tailIndex = Mathf.CeilToInt((-relative.y + panel.finalClipRegion.w) / CellHeight) * col - 1;
				tailIndex = Mathf.Clamp(tailIndex, 0, ItemCount - 1);
				if(Tail != null  &&  Tail.Index < tailIndex && tailIndex >= mList.Count - 1)
				{
					HeadToTail();
					SetIndexTailtoHead(tailIndex - (mList.Count - 1));
					UpdatePosition();
				}
			}
		}
		else
		{
			// Moves under one unit are ignored and leave mPrevPosition unchanged, so small moves
			// add up until they pass the threshold.
			if(Mathf.Abs(relative.x - mPrevPosition.x) < 1)
			{
				return;
			}

			bool right = relative.x > mPrevPosition.x;
			int raw = maxRow;
			if(right)
			{
				int maxIndex = Mathf.Max(ItemCount - mList.Count, 0);
				// Content moving left makes relative.x grow; this is the first index of the
				// leftmost visible column, clamped so the pool never runs past ItemCount.
				int headIndex = (int)(relative.x / CellWidth) * raw;
				headIndex = Mathf.Clamp(headIndex, 0, maxIndex);

				if(Head != null && Head.Index != headIndex )
				{
					TailToHead();
					SetIndexHeadtoTail(headIndex);
					UpdatePosition();
				}
			}
			else
			{
				int tailIndex = Mathf.CeilToInt((relative.x + panel.finalClipRegion.z) / CellWidth) * raw - 1;
				int minIndex = mList.Count - 1;
				// The lower clamp keeps the derived head index at 0 or above.
				tailIndex = Mathf.Clamp(tailIndex, minIndex, ItemCount - 1);
				if(Tail != null  &&  Tail.Index != tailIndex )
				{
					HeadToTail();
					SetIndexTailtoHead(tailIndex - minIndex);
					UpdatePosition();
				}
			}
		}
		mPrevPosition = relative;
	}

	/// <summary>
	/// Renumbers the pool from headIndex in list order and calls the callback only for items whose
	/// index changed; SetIndexTailtoHead behaves the same way.
	/// </summary>
	public void SetIndexHeadtoTail(int headIndex)
	{
		int index = -1;
		int beforeIndex = -1;
		int i = 0;
		foreach(UIOptimizeListItem listItem in mList)
		{
			beforeIndex = listItem.Index;
			index = i + headIndex;

			listItem.SetIndex(index);
			if( beforeIndex != index ) mCallback( listItem, index );
			i++;
		}
	}

	public void SetIndexTailtoHead(int headIndex)
	{
		int index = -1;
		int beforeIndex = -1;
		int i = 0;
		foreach(UIOptimizeListItem listItem in mList)
		{
			beforeIndex = listItem.Index;
			index = i + headIndex;

			listItem.SetIndex(index);

			if( beforeIndex != index ) mCallback( listItem, index );
			i++;
		}
	}

	/// <summary>
	/// アイテムをセーブ
	/// </summary>
	public void SaveItem()
	{
		// Without a save callback, this does nothing.
		if(mSaveCallback == null)
		{
			return;
		}
		foreach(UIOptimizeListItem listItem in mList)
		{
			mSaveCallback(listItem, listItem.Index);
		}
	}

	public bool isInitialized
	{
		get
		{
			// True once Init has stored a non-null callback.
			return mCallback != null;
		}
	}

	/// <summary>
	/// 全てのアイテムをアップデート
	/// </summary>
	public void UpdateItem()
	{
		// Refills every pooled item at its current index.
		if(mCallback == null)
		{
			return;
		}

		foreach(UIOptimizeListItem listItem in mList)
		{
			mCallback(listItem, listItem.Index);
		}
	}
	
	/// <summary>
	/// 全てのアイテムとテンプレートをアップデート
	/// </summary>
	public void UpdateItem(int Count)
	{
		if(mCallback == null)
		{
			return;
		}
		ItemCount = Count;

		// アイテム数に合わせて、リストに不足分を足し引きする
		if (mMinShowCount >= mList.Count && ItemCount != mList.Count) // 足りない
		{
			// The pool is resized only while it is no larger than mMinShowCount, to
			// min(mMinShowCount, ItemCount) items. Example: a pool of 18 with a new count of 10
			// gives diff -8, and eight tail items are destroyed.
			int diff = Mathf.Min(mMinShowCount, ItemCount) - mList.Count;
			while (true)
			{
				if (diff > 0)
				{
					GameObject obj = NGUITools.AddChild( gameObject, TemplatePrefab );
					if( obj.GetComponent<UIDragScrollView>() == null )
					{
						obj.AddComponent<UIDragScrollView>().scrollView = this;
					}
					UIOptimizeListItem item = obj.GetComponent<UIOptimizeListItem>();

					item.Prev = Tail;
					item.Next = null;
					if(null != Tail)
					{
						// New items continue the tail's numbering and are filled by the callback
						// loop below.
						item.SetIndex(Tail.Index + 1);
						Tail.Next = item;
					}
					else
					{
						item.SetIndex(0);
					}

					mList.Add(item);
					--diff;
				}
				else if (diff < 0) //余ってる
				{
					if (mList.Count > 0)
					{
						UIOptimizeListItem item = Tail;

						if(item.Prev != null)
						{
							item.Prev.Next = null;
						}

						mList.Remove(item);
						DestroyImmediate(item.gameObject);
					}
					++diff;
				}
				else
				{
					break;
				}
			}
		}

		// Every pooled item is refreshed for the new count; indexes past the new end are moved back
		// so the tail ends on the last item.
		if (Tail != null && Tail.Index > ItemCount - 1)
		{
			// Example: a pool of 18 whose tail is 40, with a new count of 30, is renumbered 12 to
			// 29.
			int headIndex = Mathf.Max(ItemCount - mList.Count, 0);
			for (int i = 0; i < mList.Count; i++)
			{
				mList[i].SetIndex(headIndex + i);
			}
		}
		foreach(UIOptimizeListItem listItem in mList)
		{
			mCallback(listItem, listItem.Index);
		}

		// The templates move to the new last cell, so the scroll bounds match the new count.
		SetTemplate(ItemCount);
		UpdatePosition();
	}

	/// <summary>
	/// 指定したindexのアイテムアップデート
	/// </summary>
	/// <param name="index">Index.</param>
	public void UpdateItemByIndex(int index)
	{
		if(mCallback == null)
		{
			return;
		}
		foreach(UIOptimizeListItem listItem in mList)
		{
			// Only an item currently in the pool is refilled; any other index is ignored.
			if (listItem.Index == index) 
			{
				mCallback(listItem, listItem.Index);
				break;
			}
		}
	}

	//  ビューの位置を補正する。
	public override void UpdatePosition()
	{
		float startL = panel.baseClipRegion.x - (panel.baseClipRegion.z - CellWidth) * 0.5f;
		float startT = panel.baseClipRegion.y + (panel.baseClipRegion.w - CellHeight + panel.clipSoftness.y) * 0.5f;
		if(Arrangement == EArrangement.Vertical)
		{
			int col = maxCol;
			// 変動したアイテムだけの位置を調整
			for (int i = 0; i < mList.Count; i++)
			{
				Transform listTransform = mList[i].transform;
				Vector3 vector = Vector3.zero;
				// Vertical fills rows left to right: Index 7 with 3 columns gives row 2 and column
				// 1, so x = startL + CellWidth and y = startT - 2 × CellHeight.
				int row = mList[i].Index / col;
				int rc = (mList[i].Index - (col * row));
				vector.x += (startL + rc * CellWidth);
				vector.y -= (-startT + row * CellHeight);
				listTransform.localPosition = vector;
			}
		}
		else
		{
			int row = maxRow;
			// 変動したアイテムだけの位置を調整
			for (int i = 0; i < mList.Count; i++)
			{
				Transform listTransform = mList[i].transform;
				Vector3 vector = Vector3.zero;
				// Horizontal fills columns top to bottom: Index 7 with 3 rows lands in column 2,
				// row 1.
				int col = mList[i].Index / row;
				int rc = (mList[i].Index - (row * col));
				vector.x += (startL + col * CellWidth);
				vector.y -= (-startT + rc * CellHeight);
				listTransform.localPosition = vector;
			}
		}
	}

	/// <summary>
	/// 指定Indexのアイテムを取得する
	/// </summary>
	public UIOptimizeListItem GetItem(int index)
	{
		if(index == -1)
		{
			CLogger.LogError("index is -1");
			return null;
		}

		UIOptimizeListItem find = null;
		// Only pooled items are searched, so an index outside the pool returns null.
		for ( int i = 0; i < mList.Count; i++ )
		{
			if ( mList[i].Index == index )
			{
				find = mList[i];
				break;
			}
		}
		return find;
	}

	/// <summary>
	/// 指定したIndexのアイテムをリストから削除する
	/// </summary>
	public void RemoveAt(int index)
	{
		if(index == -1)
		{
			CLogger.LogError("index is -1");
			return;
		}
		UIOptimizeListItem find = null;
		for ( int i = 0; i < mList.Count; i++ )
		{
			if ( mList[i].Index == index )
			{
				find = mList[i];
				break;
			}
		}
		if (find == null)
		{
			CLogger.LogError("can't found item");
		}
		else
		{
			RemoveItem(find);
		}
	}

	/// <summary>
	/// リストにあるアイテムをリストから削除する
	/// </summary>
	public void RemoveItem(UIOptimizeListItem item)
	{
		// 削除するアイテムの前後関係をつなげる
		if(item.Prev != null)
		{
			item.Prev.Next = item.Next;
		}
		if(item.Next != null)
		{
			item.Next.Prev = item.Prev;
		}
		// リストにある以降のアイテムをつめる
		UIOptimizeListItem curr = item.Next as UIOptimizeListItem;
		// Each following item takes its predecessor's index and is refilled, closing the gap;
		// removing 15 from a pool of 10 to 27 turns 16 to 27 into 15 to 26.
		int index = item.Index;
		while(curr != null)
		{
			int i = curr.Index;
			curr.Index = index;
			mCallback(curr, curr.Index);
			index = i;
			curr = curr.Next as UIOptimizeListItem;
		}

		mList.Remove(item);
		// If the data no longer fills the minimum pool, the removed object is destroyed. If the
		// pool already reaches the last entry, it is reused one index before the head. Otherwise
		// it becomes the new tail: continuing the example with ItemCount 99, the tail is 26, so
		// the item returns as 27.
		--ItemCount;

		// 不足していたらボトムにくるようにIndexを変更
		if (ItemCount < mMinShowCount)
		{
			// アイテム不足なので削除
			DestroyImmediate(item.gameObject);
		}
		else if (Tail.Index >= ItemCount - 1)
		{
			// 削除アイテムが末端のアイテムだったら先頭に切り替え
			// リストの逆からつかっていくので後ろのアイテムから切り替えます
			Head.Prev = item;
			item.Next = Head;
			item.Prev = null;
			item.Index = Head.Index - 1;
			mList.Insert(0, item);
			mCallback(item, item.Index);
		}
		else
		{
			// 削除利アイテムの後ろで不足したら末尾に切り替え
			Tail.Next = item;
			item.Prev = Tail;
			item.Next = null;
			item.Index = Tail.Index + 1;
			mList.Add(item);
			mCallback(item, item.Index);
		}
		SetTemplate(ItemCount);
		UpdatePosition();
	}

	/// <summary>
	/// 通信が止まってパケット来れなくなった時などに呼ぶと、通信中にスクロールして消し忘れが残る場合に対応
	/// </summary>
	public void RemoveAll()
	{
		CLogger.Log("RemoveAll():");
		UIOptimizeListItem tmp = null;
		for (int i = 0; i < mList.Count; i++)
		{
			tmp = mList[i];
			// Unity's bool conversion skips entries whose object has already been destroyed.
			if( tmp )
			{
				DestroyImmediate(tmp.gameObject);
			}
		}
		mList.Clear();
		UpdatePosition();
	}

	public void AddItem(int index)
	{
	}

	// 越境ビュー用Boundsを計算する。
	public static Bounds CalculateRelativeWidgetBounds2(Transform root, Transform firstTemplate, Transform lastTemplate)
	{
		// Returns an empty box at the origin when either template is missing or has no widgets.
		if (firstTemplate == null || lastTemplate == null)
			return new Bounds(Vector3.zero, Vector3.zero);

		// Inactive widgets are included, because both templates are kept inactive.
		UIWidget[] widgets1 = firstTemplate.GetComponentsInChildren<UIWidget>(true);
		UIWidget[] widgets2 = lastTemplate.GetComponentsInChildren<UIWidget>(true);
		
		if (widgets1.Length == 0 || widgets2.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		// Corners are converted into root's local space, and the minimum and maximum over both
		// templates give one box spanning the first cell to the last.
		Matrix4x4 toLocal = root.worldToLocalMatrix;
		bool isSet = false;
		Vector3 v;
		
		for (int i = 0, imax = widgets1.Length; i < imax; ++i)
		{
			UIWidget w = widgets1[i];
			Vector3[] corners = w.worldCorners;

			for (int j = 0; j < 4; ++j)
			{
				v = toLocal.MultiplyPoint3x4(corners[j]);
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
			}
			isSet = true;
		}
		for (int i = 0, imax = widgets2.Length; i < imax; ++i)
		{
			UIWidget w = widgets2[i];
			Vector3[] corners = w.worldCorners;
			
			for (int j = 0; j < 4; ++j)
			{
				v = toLocal.MultiplyPoint3x4(corners[j]);
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
			}
			isSet = true;
		}
		if (isSet)
		{
			Bounds b = new Bounds(vMin, Vector3.zero);
			b.Encapsulate(vMax);
			return b;
		}
		return new Bounds(Vector3.zero, Vector3.zero);
	}
}
