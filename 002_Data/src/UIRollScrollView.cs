/*
 * Recycling NGUI scroll view that shows itemCountMax items with a pool of objectCount objects, one
 * item per object. Initialize instantiates the pool under itemsPos, and FirstSetup lays the
 * objects out once with the UIGrid there before destroying the grid, so manual positions stick.
 * Update compares the panel's clip offset with the recorded start offset. Each time a cell border
 * is crossed it moves the first object to the end or the last object to the front, and passes the
 * new item index to onUpdateItem. rollCount is the item index shown by the first pooled object.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class UIRollScrollView : UIScrollView
{
	[SerializeField]
	private Transform itemsPos;
	[SerializeField]
	private Vector2 contentSize;

	public List<GameObject> Objects { get { return objects.Where(o => o.activeSelf).ToList(); } }

	private bool isVertical;
	private float itemOffset;
	private float cellHeight;
	private float cellWidth;
	private int objectCount;
	private int itemCountMax;
	private int rollCount;

	private Bounds itemBounds = new Bounds();
	private float startOffset = -999999f;

	/// <summary>
	/// Pool kept in display order; circulation reorders it to match the child order under itemsPos.
	/// </summary>
	private List<GameObject> objects;

	private Vector3 bufferPos = new Vector3();

	public Action<int, GameObject> onUpdateItem;

	private bool log = false;

	/// <summary>
	/// Six pooled objects by default. Returns only active objects, which after FirstSetup are the
	/// first itemCountMax of them.
	/// </summary>
	public List<GameObject> Initialize(int itemCountMax, GameObject obj, int objectCount = 6)
	{
		this.objectCount = objectCount;
		this.itemCountMax = itemCountMax;
		isVertical = movement == Movement.Vertical;
		// Content bounds centered on the origin with the size given by contentSize.
		itemBounds.extents = new Vector3(contentSize.x / 2, contentSize.y / 2, 0f);

		var grid = itemsPos.GetComponent<UIGrid>();
		cellHeight = grid.cellHeight;
		cellWidth = grid.cellWidth;

		if (isVertical)
		{
			itemOffset = cellHeight - itemBounds.size.y;
		}
		else
		{
			itemOffset = cellWidth - itemBounds.size.x;
		}

		objects = GenerateObjects(obj);

		FirstSetup();

		return Objects;
	}

	public void ResetView(int itemCountMax)
	{
		this.itemCountMax = itemCountMax;
		FirstSetup();

		CalculateBounds();
		ResetPosition();
		for (int idx = 0; idx < objects.Count; idx++)
		{
			objects[idx].SetActive(idx < itemCountMax);
		}
	}

	/// <summary>
	/// Resets to the top: each pooled object is renamed, moved to its own cell from the origin in
	/// list order, and filled with item idx while idx is below the item count.
	/// </summary>
	public void Reload(int itemCountMax)
	{
		rollCount = 0;
		ResetView(itemCountMax);
		for (var idx=0; idx<objects.Count; idx++)
		{
			var item = objects[idx];
			item.name = String.Format("item{0:000}", idx);
			item.transform.SetAsLastSibling();
			var bufferPos = Vector3.zero;
			if (isVertical)
			{
				bufferPos.y = -cellHeight * idx;
			}
			else
			{
				bufferPos.x = cellWidth * idx;
			}
			item.transform.localPosition = bufferPos;
			if (idx < itemCountMax && onUpdateItem != null)
			{
				onUpdateItem(idx, item);
			}
		}
	}

	/// <summary>
	/// Refreshes data without moving anything: object idx shows item rollCount + idx.
	/// </summary>
	public void UpdateCurrentItems()
	{
		for (var idx=0; idx<objects.Count; idx++)
		{
			var item = objects[idx];
			var itemIndex = rollCount + idx;

			if (itemIndex < itemCountMax && onUpdateItem != null)
			{
				onUpdateItem(itemIndex, item);
			}
		}
	}

	private List<GameObject> GenerateObjects(GameObject obj)
	{
		var list = new List<GameObject>();
		for (int idx = 0; idx < objectCount; idx++)
		{
			var gameObj = Util.InstantiateTo(itemsPos.gameObject, obj);
			gameObj.name = String.Format("item{0:000}", idx);
			list.Add(gameObj);
		}
		return list;
	}

	private void Update()
	{
		float offset;
		float offsetDelta;
		if (isVertical)
		{
			offset = panel.clipOffset.y;
			offsetDelta = offset - startOffset;
		}
		else
		{
			offset = panel.clipOffset.x;
			offsetDelta = (offset - startOffset) * -1f;
		}

		float cellSize = (isVertical ? cellHeight : cellWidth);
		// Borders lie two cells and one cell beyond rollCount. With cell 100 and rollCount 0, a
		// delta below -200 moves the first object to the end, and one above -100 moves the last
		// object to the front.
		var moveTargetTop = cellSize * (2 + rollCount) * -1f;
		var moveTargetBottom = cellSize * (1 + rollCount) * -1f;

		if (offsetDelta < moveTargetTop)
		{
			// Stops once the pool reaches the last item; with 6 objects and 20 items, rollCount
			// stops at 14.
			if (objectCount + rollCount >= itemCountMax)
			{
				return;
			}
			CirculateTopItem();
			rollCount++;
			//再計算（ドラッグ中にバウンドした場合などはもう1回Circulateさせる
			Update();
		}
		else if (offsetDelta > moveTargetBottom)
		{
			if (rollCount <= 0)
			{
				return;
			}
			CirculateBottomItem();
			rollCount--;
			//再計算（ドラッグ中にバウンドした場合などはもう1回Circulateさせる
			Update();
		}
	}

	private void OnEnable()
	{
		FirstSetup();
	}

	// シーンが有効になった時にまだstartOffsetが設定されていないなら、startOffsetを初期化する。
	// すべてのMonoBehaviourのOnEnbableが終わった時にStartが呼ばれるため、事前にやっておきたい初期化処理をこちらに記載する
	private void FirstSetup()
	{
		if (startOffset != -999999f)
		{
			return;
		}
		if (!NGUITools.GetActive(this))
		{
			return;
		}
		// With no items the start offset is not recorded, so setup is tried again on the next
		// Initialize, ResetView or OnEnable.
		if (itemCountMax == 0)
		{
			return;
		}

		CalculateBounds();
		ResetPosition();

		startOffset = isVertical ? panel.clipOffset.y : panel.clipOffset.x;

		// The grid positions the pool once and is then destroyed, so all later placement is done
		// by hand.
		var grid = itemsPos.GetComponent<UIGrid>();
		grid.Reposition();
		Destroy(grid);
		for (int idx = 0; idx < objects.Count; idx++)
		{
			if (idx >= itemCountMax)
			{
				objects[idx].SetActive(false);
			}
		}

		DebugLog("-----startOffset:" + startOffset + "------");
	}

	/// <summary>
	/// The first child moves to the end at absolute cell objectCount + rollCount and shows that
	/// item. With 6 objects and rollCount 0 it becomes item 6. This runs before rollCount is
	/// incremented.
	/// </summary>
	private void CirculateTopItem()
	{
		DebugLog("-----Circulate Top Item-------");

		var child1 = itemsPos.GetChild(0).gameObject;

		child1.name = String.Format("item{0:000}", objectCount + rollCount);

		child1.transform.SetAsLastSibling();
		objects.Remove(child1);
		objects.Add(child1);

		ClearBufferVector();
		if (isVertical)
		{
			bufferPos.y = cellHeight * (objectCount + rollCount) * -1;
		}
		else
		{
			bufferPos.x = cellWidth * (objectCount + rollCount);
		}

		child1.transform.localPosition = bufferPos;
		if (onUpdateItem != null)
		{
			onUpdateItem(objectCount + rollCount, child1);
		}
	}

	/// <summary>
	/// The last child becomes first at cell rollCount - 1 and shows that item; rollCount 3 gives
	/// item 2. This runs before rollCount is decremented.
	/// </summary>
	private void CirculateBottomItem()
	{
		DebugLog("-----Circulate Bottom Item-------");

		var child1 = itemsPos.GetChild(objectCount - 1).gameObject;

		child1.name = String.Format("item{0:000}", rollCount - 1);
		child1.transform.SetAsFirstSibling();
		objects.Remove(child1);
		objects.Insert(0, child1);

		ClearBufferVector();
		if (isVertical)
		{
			bufferPos.y = cellHeight * (rollCount - 1) * -1;
		}
		else
		{
			bufferPos.x = cellWidth * (rollCount - 1);
		}

		child1.transform.localPosition = bufferPos;
		if (onUpdateItem != null)
		{
			onUpdateItem(rollCount - 1, child1);
		}
	}

	private void ClearBufferVector()
	{
		bufferPos.x = 0f;
		bufferPos.y = 0f;
		bufferPos.z = 0f;
	}

	/// <summary>
	/// The bounds cover all items rather than only the pool. For a vertical view with cell 100,
	/// content height 100 (itemOffset 0) and 20 items, min.y = -2000 + 0 + 50 = -1950.
	/// </summary>
	private void CalculateBounds()
	{
		mCalculatedBounds = true;
		DebugLog("Min" + mBounds.min);
		DebugLog("Max" + mBounds.max);
		DebugLog("Size" + mBounds.size);

		if (isVertical)
		{
			var min = itemBounds.min;
			min.y = -cellHeight * itemCountMax + itemOffset + itemBounds.max.y;

			mBounds.min = min;
			mBounds.max = itemBounds.max;
		}
		else
		{
			var max = itemBounds.max;
			max.x = (cellWidth * itemCountMax) - itemOffset - itemBounds.max.x;

			mBounds.min = itemBounds.min;
			mBounds.max = max;
		}
	}

	public override Bounds bounds
	{
		get
		{
			return mBounds;
		}
	}

	private void DebugLog(string text)
	{
		if (log)
		{
			Debug.Log(text);
		}
	}
}
