/*
 * Pop-up list of text choices placed over a transparent screen lock and given the next unused
 * panel depth. Tapping outside closes both list and lock. Picking a row passes its index to
 * onSelectValue and closes both. After the rows are added, ResetPosition lays out the grid and
 * scrolls back to the start.
 */
using UnityEngine;

public class DropDownList : BaseUI {
	[SerializeField]
	Prefab dropDownListItem;

	[SerializeField]
	UIGrid grid;

	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	UISprite backGround;

	ScreenLock screenLock;

	public System.Action<int> onSelectValue;

	public void Initialize(Vector3 position, int windowHeight = -1) {
		transform.position = position;
		screenLock = SingletonBehaviour<UIManager>.Instance.GenerateUI<ScreenLock>("ScreenLockTransparent");
		screenLock.onTap = () => {
			Close();
			screenLock.Close(false);
		};
		BaseDepth = UIPanel.nextUnusedDepth;

		if(windowHeight > 0)
		{
			backGround.height = windowHeight;
		}
	}

	public void AddItem(int index, string text) {
		var item = dropDownListItem.InstantiateTo<DropDownListItem>(grid.transform);
		item.Initialize(index, text);

		item.onSelect = OnSelectValue;
	}

	public void ResetPosition()
	{
		grid.Reposition();
		scrollView.ResetPosition();
	}

	public void OnSelectValue(int value)
	{
		// With no onSelectValue listener a pick does nothing and the list stays open.
		if(onSelectValue != null)
		{
			onSelectValue(value);

			Close();
			screenLock.Close(false);
		}
	}
}
