/*
 * Displays one costume entry in a donation list, with an icon, an owned count and a check frame.
 * Initialize stores the model and rebuilds the icon. Press, drag, tap and long-press input are
 * forwarded to delegates that the owner assigns. A long press fires once per hold and is re-armed
 * when the press is released.
 */
using System;
using Model;
using UnityEngine;

public class CostumeDonationListItem : MonoBehaviour
{
	/// <summary>
	/// Depth given to the icon's gender icon.
	/// </summary>
	private const int GenderIconDepth = 400;

	[SerializeField]
	private GameObject checkFrame;

	[SerializeField]
	private Prefab iconPrefab;

	[SerializeField]
	private GameObject iconPos;

	[SerializeField]
	private UILabel costumeAmountLabel;

	private InventoryCostumeItem patternIcon;
	private CostumeItemModel costumeItemModel;

	private bool isLongPress;

	public Action<CostumeDonationListItem> onTap;
	public Action<CostumeDonationListItem> onLongPress;
	public Action onPressUp;
	public Action onDrag;

	public CostumeItemModel CostumeItemModel
	{
		get { return costumeItemModel; }
	}

	public void Initialize(CostumeItemModel costumeItemModel)
	{
		this.costumeItemModel = costumeItemModel;

		UpdateView(costumeItemModel.MstCostume);
	}

	public void SetCheckFrame(bool check)
	{
		checkFrame.SetActive(check);
	}

	private void UpdateView(MstCostume costume)
	{
		// The previous icon is destroyed so that re-initializing does not stack icons under
		// iconPos.
		if (patternIcon != null)
		{
			Destroy(patternIcon.gameObject);
		}

		patternIcon = iconPrefab.InstantiateTo<InventoryCostumeItem>(iconPos.transform);
		patternIcon.Initialize(costumeItemModel);
		patternIcon.GenderIconDepth = GenderIconDepth;
		// The icon's own amount label is hidden because costumeAmountLabel shows TotalAmount
		// instead.
		patternIcon.EnabledAmountLabel = false;

		costumeAmountLabel.text = costumeItemModel.TotalAmount.ToString();
	}

	private void OnPress(bool isDown)
	{
		if (!isDown)
		{
			// Re-arms the long press for the next hold.
			isLongPress = false;

			if (onPressUp != null)
			{
				onPressUp();
			}
		}
	}

	private void OnDrag()
	{
		if (onDrag != null)
		{
			onDrag();
		}
	}

	public void OnTap()
	{
		if (onTap != null)
		{
			onTap(this);
		}
	}

	public void OnLongPressEvent(float pressedTime)
	{
		// Repeated long-press events during the same hold are ignored until the press is released.
		if (isLongPress)
		{
			return;
		}

		isLongPress = true;

		if (onLongPress != null)
		{
			onLongPress(this);
		}
	}
}
