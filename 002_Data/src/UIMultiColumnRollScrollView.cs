/*
 * Recycling NGUI scroll view that shows a large item count in a grid using a fixed pool of
 * objects. Initialize builds line containers, each a child UIGrid holding up to the original
 * maxPerLine items, and stacks them in the main grid. Update compares the panel's clip offset with
 * the offset recorded at setup. When the offset crosses a cell border, Circulate moves the
 * container at one end to the other and asks onUpdateItem to refill it from its new first index.
 * rollCount counts lines scrolled past, and bounds are computed for the full item count so the
 * scroll range covers every line.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class UIMultiColumnRollScrollView : UIScrollView
{
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private Vector2 contentSize;
	[SerializeField]
	private int circulateObjectCount;

	/// <summary>
	/// Only the active pooled items; slots beyond the item count are deactivated.
	/// </summary>
	public List<GameObject> Objects { get { return objects.Where(o => o.activeSelf).ToList(); } }

	private int columnsCount;
	private int rowsCount;
	private int displayItemCount;
	private int displayItemMaxCount;
	private int itemCountMax;
	/// <summary>
	/// Number of line containers, fixed once GenerateContents runs.
	/// </summary>
	private int objectCount;
	/// <summary>
	/// Index of the first visible line, which is also the number of lines scrolled past.
	/// </summary>
	private int rollCount;
	private float itemOffset;
	private float cellHeight;
	private float cellWidth;

	private Bounds itemBounds = new Bounds();
	/// <summary>
	/// Sentinel meaning no start offset has been recorded yet; FirstSetup stops acting once the
	/// value changes.
	/// </summary>
	private float startOffset = -999999f;

	private List<GameObject> objects = new List<GameObject>();
	private List<UIGrid> grids = new List<UIGrid>();

	private Vector3 bufferPos = new Vector3();

	public Action<int, List<Transform>> onUpdateItem;

	public enum ScrollDirection
	{
		None,
		Normal,
		Reverse
	}

	private bool log = false;
	/// <summary>
	/// Items per line as set on the grid in the editor, captured once because GenerateContents sets
	/// the grid's maxPerLine to 1.
	/// </summary>
	int originGridMaxParLine;

	private bool IsVertical { get { return movement == Movement.Vertical; } }
	private bool IsHorizontal { get { return movement == Movement.Horizontal; } }
	private int MaxRoll { get { return IsVertical ? rowsCount : columnsCount; } }
	private int MaxPerRoll { get { return IsVertical ? columnsCount : rowsCount; } }
	public int RollCount { get { return rollCount; } }
	private float CellSize { get { return IsVertical ? cellHeight : cellWidth; } }

	//初期化処理、リロードや表示更新処理、リロード処理
	public void Initialize<T>(int itemCountMax, GameObject prefab, int displayItemCount, Action<int, T> onInitialize) where T : MonoBehaviour
	{
		var objs = Initialize(itemCountMax, prefab, displayItemCount);
		for (int idx = 0; idx < objs.Count; idx++)
		{
			if (this.displayItemCount <= idx)
			{
				continue;
			}

			var t = objs[idx].GetComponent<T>();
			onInitialize(idx, t);
		}

		for (int idx = 0; idx < objects.Count; idx++)
		{
			objects[idx].SetActive(idx < this.displayItemCount);
		}

		onUpdateItem = (index, transforms) =>
		{
			for (int idx = 0; idx < transforms.Count; idx++)
			{
				var itemIdx = index + idx;

				var t = transforms[idx].GetComponent<T>();

				if (itemIdx < this.itemCountMax)
				{
					transforms[idx].gameObject.SetActive(true);
					onInitialize(itemIdx, t);
				}
				else
				{
					transforms[idx].gameObject.SetActive(false);
				}
			}
		};
	}

	/// <summary>
	/// Counts are set before sizes and offsets are derived, and contents are built before
	/// FirstSetup so it can activate them. displayItemMaxCount sizes the pool, while
	/// displayItemCount is capped by the item count.
	/// </summary>
	public List<GameObject> Initialize(int itemCountMax, GameObject obj, int displayItemCount)
	{
		ResetVariables();
		SetItemCounts(itemCountMax);

		itemBounds.size = contentSize;
		this.itemCountMax = itemCountMax;
		this.displayItemMaxCount = displayItemCount;
		this.displayItemCount = Mathf.Min(itemCountMax, displayItemCount);

		cellHeight = grid.cellHeight;
		cellWidth = grid.cellWidth;

		// Difference between cell size and content size along the scroll axis, used to adjust the
		// computed bounds.
		if (IsVertical)
		{
			itemOffset = cellHeight - itemBounds.size.y;
		}
		else
		{
			itemOffset = cellWidth - itemBounds.size.x;
		}

		objects = GenerateContents(obj);

		FirstSetup();

		return objects;
	}

	/// <summary>
	/// Keeps rollCount and the recorded start offset. With isScrollNotActive the grid keeps
	/// maxPerLine 1 instead of getting the original value back.
	/// </summary>
	public void ResetView(int itemCountMax, bool isScrollNotActive = false)
	{
		SetItemCounts(itemCountMax, isScrollNotActive);
		FirstSetup();

		CalculateBounds();
		ResetPosition();
		for (int idx = 0; idx < objects.Count; idx++)
		{
			objects[idx].SetActive(idx < itemCountMax);
		}
	}

	public void ShowIndexItem(int index)
	{
		var movePage = Mathf.FloorToInt(index / originGridMaxParLine);

		if (rollCount == movePage)
		{
			return;
		}

		var dispIndexHead = rollCount * originGridMaxParLine;
		if (dispIndexHead <= index && index <= dispIndexHead + displayItemCount)
		{
			return;
		}

		var dragAmount = (float)movePage / (float)(MaxRoll - 1);

		if (IsVertical)
		{
			SetDragAmount(0, dragAmount, false);
		}
		else
		{
			SetDragAmount(dragAmount, 0, false);
		}
	}

	public void RefleshCurrentShowIndex()
	{
		// Gathers every item transform under the line containers in child order and passes them,
		// with the first visible item index, to onUpdateItem, which has to be set already.
		var index = rollCount * originGridMaxParLine;
		var list = grid.GetChildList();
		var resList = new List<Transform>();
		foreach (var child in list)
		{
			var cl = child.gameObject.GetComponent<UIGrid>().GetChildList();
			foreach (var c in cl)
			{
				resList.Add(c);
			}
		}

		onUpdateItem(index, resList);
	}

	private void Update()
	{
		Circulate(GetScrollDirection());
	}

	/// <summary>
	/// Normal advances only while lines remain beyond the pool, so 4 containers and 10 lines allow
	/// rollCount up to 6. Reverse steps back until rollCount is 0. At most one line moves per call,
	/// so at most one per frame.
	/// </summary>
	public void Circulate(ScrollDirection scrollDirection)
	{
		switch (scrollDirection)
		{
			case ScrollDirection.Normal:
				if (objectCount + rollCount < MaxRoll)
				{
					CirculateTopItem();
					rollCount++;
				}
				break;
			case ScrollDirection.Reverse:
				if (rollCount > 0)
				{
					CirculateBottomItem();
					rollCount--;
				}
				break;
			default:
				//何もしない
				break;
		}
	}

	private void ResetVariables()
	{
		startOffset = -999999f;
		rollCount = 0;
	}

	private List<UIGrid> GenerateGrids()
	{
		Util.DeleteAllChildren(grid.transform);
		var grids = new List<UIGrid>();
		// One container per line of pooled items; 10 items with 3 per line gives 4 containers.
		for (var idx = 0; idx < (Mathf.CeilToInt((float)displayItemMaxCount / (float)grid.maxPerLine)); idx++)
		{
			var g = GenerateGrid(idx);
			grids.Add(g);
		}
		return grids;
	}

	private UIGrid GenerateGrid(int index)
	{
		var obj = new GameObject(String.Format("itemBox{0:000}", index));
		obj.transform.SetParent(grid.gameObject.transform);
		obj.transform.localScale = Vector3.one;

		var g = obj.AddComponent<UIGrid>();

		g.cellWidth = cellWidth;
		g.cellHeight = cellHeight;
		g.arrangement = grid.arrangement;
		g.maxPerLine = grid.maxPerLine;
		return g;
	}

	private List<GameObject> GenerateContents(GameObject obj)
	{
		grids = GenerateGrids();
		var list = new List<GameObject>();
		for (int idx = 0; idx < displayItemMaxCount; idx++)
		{
			// Item idx goes into container idx / maxPerLine, so each container is filled in order.
			var g = grids[Mathf.FloorToInt((float)idx / (float)grid.maxPerLine)];
			var item = Util.InstantiateTo(g.gameObject, obj);
			item.name = String.Format("item{0:000}", idx);
			list.Add(item);
			g.GetComponent<UIGrid>().Reposition();
		}

		objectCount = grids.Count;
		// The items now sit inside containers, so the main grid lays out one container per line.
		grid.maxPerLine = 1;
		grid.Reposition();
		return list;
	}

	/// <summary>
	/// originGridMaxParLine is read from the grid only on the first call. Line counts round up: 10
	/// items in 3 columns gives 4 rows when vertical.
	/// </summary>
	private void SetItemCounts(int itemCountMax, bool isScrollNotActive = false)
	{
		if(originGridMaxParLine == 0)
		{
			originGridMaxParLine = grid.maxPerLine;
		}
		else if (!isScrollNotActive)
		{
			grid.maxPerLine = originGridMaxParLine;
		}


		this.itemCountMax = itemCountMax;
		if (IsVertical)
		{
			columnsCount = originGridMaxParLine;
			rowsCount = Mathf.CeilToInt((float)itemCountMax / (float)columnsCount);
		}
		else
		{
			rowsCount = originGridMaxParLine;
			columnsCount = Mathf.CeilToInt((float)itemCountMax / (float)rowsCount);
		}
	}

	private ScrollDirection GetScrollDirection()
	{
		var offsetDelta = CalcOffsetDelta();

		// Both borders shift one cell per rollCount. With cell 100, circulateObjectCount 2 and
		// rollCount 0, a delta below -200 gives Normal and one above -100 gives Reverse.
		var topBorder = CellSize * (circulateObjectCount + rollCount) * -1f;
		var bottomBorder = CellSize * (circulateObjectCount - 1 + rollCount) * -1f;

		if (offsetDelta < topBorder)
		{
			return ScrollDirection.Normal;
		}
		else if (offsetDelta > bottomBorder)
		{
			return ScrollDirection.Reverse;
		}

		return ScrollDirection.None;
	}

	private float CalcOffsetDelta()
	{
		float offsetDelta;
		if (IsVertical)
		{
			var offset = panel.clipOffset.y;
			offsetDelta = offset - startOffset;
		}
		else
		{
			var offset = panel.clipOffset.x;
			// Negated so both axes share the negative-forward sign of the borders in
			// GetScrollDirection.
			offsetDelta = (offset - startOffset) * -1f;
		}

		return offsetDelta;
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

		CalculateBounds();
		ResetPosition();
		UpdateScrollbars();

		// With no lines the start offset stays unrecorded, so a later call retries the setup.
		if (MaxRoll == 0)
		{
			return;
		}

		startOffset = IsVertical ? panel.clipOffset.y : panel.clipOffset.x;

		grid.Reposition();

		for (var idx = 0; idx < objects.Count; idx++)
		{
			objects[idx].SetActive(idx < itemCountMax);
		}
	}

	private void CirculateTopItem()
	{
		// child1 is the current last container, read before any reordering.
		var child1 = grid.GetChild(objectCount - 1).gameObject;
		var child2 = grid.GetChild(0).gameObject;

		child2.name = String.Format("itemBox{0:000}", objectCount + rollCount);

		child2.transform.SetAsLastSibling();

		ClearBufferVector();
		if (IsVertical)
		{
			bufferPos.y = cellHeight * -1 + child1.transform.localPosition.y;
		}
		else
		{
			bufferPos.x = cellWidth + child1.transform.localPosition.x;
		}

		child2.transform.localPosition = bufferPos;
		if (onUpdateItem != null)
		{
			onUpdateItem((objectCount + rollCount) * MaxPerRoll, child2.GetComponent<UIGrid>().GetChildList());
		}
	}

	private void CirculateBottomItem()
	{
		var child1 = grid.GetChild(objectCount - 1).gameObject;

		child1.name = String.Format("itemBox{0:000}", rollCount - 1);
		child1.transform.SetAsFirstSibling();

		ClearBufferVector();
		if (IsVertical)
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
			onUpdateItem((rollCount - 1) * MaxPerRoll, child1.GetComponent<UIGrid>().GetChildList());
		}
	}

	private void ClearBufferVector()
	{
		bufferPos.x = 0f;
		bufferPos.y = 0f;
		bufferPos.z = 0f;
	}

	/// <summary>
	/// The bounds span every line rather than only the pool. Vertically, min.y reaches rowsCount
	/// cells below the content top, adjusted by itemOffset; horizontally, max.x reaches
	/// columnsCount cells. The bounds override returns the mBounds set here.
	/// </summary>
	private void CalculateBounds()
	{
		mCalculatedBounds = true;

		if (IsVertical)
		{
			var min = itemBounds.min;
			min.y = -cellHeight * rowsCount + itemOffset + itemBounds.max.y;

			mBounds.min = min;
			mBounds.max = itemBounds.max;
		}
		else
		{
			var max = itemBounds.max;
			max.x = (cellWidth * columnsCount) - itemOffset - itemBounds.max.x;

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

	/// <summary>
	/// Logs only when the log field is set to true.
	/// </summary>
	private void DebugLog(string text)
	{
		if (log)
		{
			Debug.Log(text);
		}
	}
}
