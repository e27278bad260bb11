// Stand-in for NGUI's UIPopupList: a choice among text items, each with optional data, that runs onChange when the choice changes.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	[SerializeField] List<string> items = new List<string>();
	[SerializeField] List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	/// <summary>
	/// Whether a drop-down list is open. Nothing draws or opens one here.
	/// </summary>
	public static bool isOpen { get { return false; } }

	public void Clear()
	{
		items.Clear();
		itemData.Clear();
	}

	public void AddItem(string text)
	{
		AddItem(text, null);
	}

	public void AddItem(string text, object data)
	{
		items.Add(text);
		itemData.Add(data);
	}

	public string value
	{
		get { return mSelectedItem; }
		set { Set(value); }
	}

	/// <summary>
	/// The data of the chosen item; null when it has none.
	/// </summary>
	public object data
	{
		get
		{
			int index = items.IndexOf(mSelectedItem);
			return index >= 0 && index < itemData.Count ? itemData[index] : null;
		}
	}

	/// <summary>
	/// Chooses the item; onChange runs when the choice changes.
	/// </summary>
	public void Set(string value)
	{
		if (mSelectedItem == value) return;
		mSelectedItem = value;
		EventDelegate.Execute(onChange);
	}
}
