/*
 * Renders one souvenir tile in the shop list: a costume icon or a decoration image, plus a crystal
 * price, sold-out or friendship-level badge. The full Initialize wires the tile to the panel's
 * shared selection and callbacks. The short one builds a display-only tile with selection off.
 * Both rebuild the costume icon child, hook up the long-press detail view and then call
 * UpdateView. UpdateView picks the icon by category and greys the tile out when the city's
 * friendship level is too low.
 */
using System;
using UniRx;
using UnityEngine;
using Model;

public class TradeShipSouvenirShopElement : MonoBehaviour
{
	[SerializeField] Transform costumeItemIconPosition;
	[SerializeField] Prefab costumeItemIconPrefab;
	[SerializeField] SpriteIcon productIcon;
	[SerializeField] SelectionMark selection;
	[SerializeField] GameObject crystalView;
	[SerializeField] GameObject souldOutView;
	[SerializeField] GameObject friendshipLevelView;
	[SerializeField] UILabel crystalAmountLabel;
	[SerializeField] UILabel friendshipLevelLabel;
	[SerializeField] GameObject actionDecoration;

	TradeShipCityModel city;
	InventoryCostumeItem costumeItem;
	MstCitySouvenir mstCitySouvenir;
	Action<TradeShipSouvenirShopElement> onOpenColorPicker;

	public MstCitySouvenir MstCitySouvenir {
		get {	return mstCitySouvenir;	}
	}

	public SelectionMark SelectIcon {
		get {	return selection;	}
	}

	/// <summary>
	/// Display-only variant. It has no selection callback or subscription, and it shows the crystal
	/// price badge before UpdateView can replace it.
	/// </summary>
	public void Initialize(TradeShipCityModel city, MstCitySouvenir souvenir)
	{
		this.city = city;
		this.mstCitySouvenir = souvenir;
		this.productIcon.ToneUp();

		var petransform = costumeItemIconPosition.transform;
		// Deletes the children left from an earlier setup so a reused tile holds only one costume
		// icon.
		Util.DeleteAllChildren(petransform);
		costumeItem = costumeItemIconPrefab.InstantiateTo<InventoryCostumeItem>(costumeItemIconPosition);
		SelectIcon.Initialize(null);
		SelectIcon.enabled = false;
		SelectIcon.Selected = false;

		ShowCrystalAmountLabel();

		SetupLongPressDetailView();
		UpdateView();
	}

	public void Initialize(TradeShipCityModel city ,MstCitySouvenir souvenir, IReadOnlyReactiveProperty<MstCitySouvenir> selected, Action<TradeShipSouvenirShopElement, bool> onSelect, Action<TradeShipSouvenirShopElement> onOpenColorPicker)
	{
		this.city = city;
		this.mstCitySouvenir = souvenir;
		this.productIcon.ToneUp();

		var petransform = costumeItemIconPosition.transform;
		Util.DeleteAllChildren(petransform);
		costumeItem = costumeItemIconPrefab.InstantiateTo<InventoryCostumeItem>(costumeItemIconPosition);
		SelectIcon.Initialize(flag => onSelect(this, flag));
		SelectIcon.enabled = true;

		// Every tile watches the same selection property, so choosing one tile clears the mark on
		// all others. Matching is by souvenir id, and null unmarks every tile.
		selected.Subscribe(mst => {
			SelectIcon.Selected = mst != null && mst.Id == mstCitySouvenir.Id;
		}).AddTo(this);

		this.onOpenColorPicker = onOpenColorPicker;

		SetupLongPressDetailView();
		UpdateView();
	}

	/// <summary>
	/// Hides both icons first, then shows only the one that matches the category. A category
	/// matching neither case leaves both hidden.
	/// </summary>
	void UpdateView()
	{
		productIcon.gameObject.SetActive(false);
		costumeItem.gameObject.SetActive(false);

		switch (mstCitySouvenir.Category) {
		case MstCitySouvenirCategory.CostumePattern: {
			costumeItem.gameObject.SetActive(true);
			MstCostume mstCostume = Game.Mst.Costumes.Find(mc => mc.CostumePatternId == mstCitySouvenir.ProductId);
			costumeItem.Initialize(new CostumeItemModel(mstCostume));
			costumeItem.EnabledAmountLabel = false;
			costumeItem.EnabledColorPattern = false;
			break;
		}
		case MstCitySouvenirCategory.DecorationFacility: {
			productIcon.gameObject.SetActive(true);
			productIcon.Load(MstCitySouvenir.ImagePath);
			actionDecoration.SetActive(MstShop.FindByFacilityID(MstCitySouvenir.ProductId).Playable);
			break;
		}
		}

		if (IsSoldOut()) {
			ShowSoldOutLabel();
		}

		// Runs after the sold-out check, so a locked tile shows the friendship badge in place of
		// the sold-out one. A null city always counts as locked.
		if (city == null || !MstCitySouvenir.IsExchangable(city.FriendshipLevel)) {
			ShowFriendshipLevelLabel();
			DisableTap();
		}
	}

	void SetupLongPressDetailView()
	{
		LongPressDetailView detailView = GetComponentInChildren<LongPressDetailView>();
		detailView.Initialize(mstCitySouvenir);
	}

	/// <summary>
	/// Only the visuals and the selection mark are disabled. The colour picker callback is left
	/// set.
	/// </summary>
	void DisableTap()
	{
		productIcon.ToneDown();

		if (costumeItem != null) {
			costumeItem.SetColor(UnityEngine.Color.gray);
		}

		SelectIcon.enabled = false;
	}

	bool IsSoldOut()
	{
		// Only costume patterns can be sold out, and only once the user's item for the product is
		// no longer ungained.
		return MstCitySouvenir.IsCostumePattern && !Game.User.Items.FindByMstID(mstCitySouvenir.ProductId).IsUngained;
	}

	/// <summary>
	/// Public so the panel can mark the selected tile after a purchase. Decoration tiles never
	/// switch to the sold-out badge.
	/// </summary>
	public void ShowSoldOutLabel()
	{
		if (mstCitySouvenir.IsDecorationFacility) {
			return;
		}

		HideLabels();
		souldOutView.SetActive(true);
	}

	void ShowCrystalAmountLabel()
	{
		HideLabels();
		crystalView.SetActive(true);
		crystalAmountLabel.text = mstCitySouvenir.CrystalAmount.ToString();
	}

	void ShowFriendshipLevelLabel()
	{
		HideLabels();
		friendshipLevelView.SetActive(true);
		friendshipLevelLabel.text = mstCitySouvenir.MstCityFriendShipActivation.RequiredLevel.ToString();
	}

	/// <summary>
	/// The three badges are exclusive, so each Show method hides the others first.
	/// </summary>
	void HideLabels()
	{
		crystalView.SetActive(false);
		souldOutView.SetActive(false);
		friendshipLevelView.SetActive(false);
	}

	public void OnOpenColorPicker()
	{
		if (onOpenColorPicker != null) {
			onOpenColorPicker(this);
		}
	}
}
