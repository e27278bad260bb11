/*
 * Shows the user's ItemModel for a master item through the InventoryItem on the same object, plus
 * a check icon and a way to replace the amount text.
 */
using UnityEngine;
using Model;

public class MaterialItem : MonoBehaviour
{
	[SerializeField]
	private UISprite checkIcon;

	private MstItem item;
	private InventoryItem inventoryItem;

	public void Initialize(MstItem mstItem)
	{
		item = mstItem;
		UpdateView();
	}

	private void UpdateView()
	{
		// The component is fetched once and then cached.
		if (inventoryItem == null) {
			inventoryItem = GetComponent<InventoryItem> ();
		}

		ItemModel model = Game.User.Items.FindByMstID(item.Id);
		inventoryItem.Initialize(model);
	}

	/// <summary>必要個数の横にチェック</summary>
	public void SetCheck (bool check)
	{
		checkIcon.gameObject.SetActive (check);
	}

	/// <summary>文字色を変える</summary>
	public void SetAmountLabelText(string labelText)
	{
		inventoryItem.SetAmountLabelText(labelText);
	}
}
