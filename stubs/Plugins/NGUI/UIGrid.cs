// Stand-in for NGUI's UIGrid: places its children in cells of a fixed size, row by row or column by column.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;

	/// <summary>
	/// Cells per row (or per column when arranged vertically); 0 puts every child in one line.
	/// </summary>
	public int maxPerLine = 0;

	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Whether inactive children are left out (they take no cell).
	/// </summary>
	public bool hideInactive = true;

	/// <summary>
	/// Set to have the grid placed on its next update.
	/// </summary>
	public bool repositionNow = false;

	public OnReposition onReposition;

	/// <summary>
	/// The order of the children; once set it is used unless another sorting is chosen.
	/// </summary>
	public Comparison<Transform> onCustomSort;

	/// <summary>
	/// The children that take cells, in the order they are placed.
	/// </summary>
	public List<Transform> GetChildList()
	{
		var myTrans = transform;
		var list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			var t = myTrans.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}

		switch (sorting)
		{
			case Sorting.Alphabetic:
				StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
				break;
			case Sorting.Horizontal:
				StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
				break;
			case Sorting.Vertical:
				StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
				break;
			default:
				if (onCustomSort != null) StableSort(list, onCustomSort);
				break;
		}
		return list;
	}

	static void StableSort(List<Transform> list, Comparison<Transform> comparison)
	{
		var order = new Dictionary<Transform, int>();
		for (int i = 0; i < list.Count; ++i) order[list[i]] = i;
		list.Sort((a, b) =>
		{
			int c = comparison(a, b);
			return c != 0 ? c : order[a].CompareTo(order[b]);
		});
	}

	public Transform GetChild(int index)
	{
		var list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public int GetIndex(Transform trans)
	{
		return GetChildList().IndexOf(trans);
	}

	/// <summary>
	/// Makes the transform a child of the grid and places the children again.
	/// </summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.SetParent(transform, false);
		Reposition();
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}

	/// <summary>
	/// Puts each child in its cell: the first at the grid's origin, the next to its right (or below it),
	/// starting a new line after maxPerLine cells.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		int x = 0;
		int y = 0;
		foreach (var t in GetChildList())
		{
			var pos = t.localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				pos.x = cellWidth * x;
				pos.y = -cellHeight * y;
			}
			else
			{
				pos.x = cellWidth * y;
				pos.y = -cellHeight * x;
			}
			t.localPosition = pos;

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}
