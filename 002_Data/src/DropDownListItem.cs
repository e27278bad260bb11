/*
 * One list row that stores its index and reports that index, not its text, to onSelect when
 * picked.
 */
using UnityEngine;

public class DropDownListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	private int index;

	public System.Action<int> onSelect;

	public void Initialize(int index, string text)
	{
		this.index = index;
		label.text = text;
	}

	public void OnSelect()
	{
		if(onSelect != null)
		{
			onSelect(index);
		}
	}
}
