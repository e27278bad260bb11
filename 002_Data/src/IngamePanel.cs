/*
 * Drives the in-game HUD panel for two contexts, the player's own territory and another territory,
 * by toggling which widgets are visible and initializing them with a callback that closes all UI
 * through UIManager. SetActiveLayoutEdit switches the same widgets between normal and layout-edit
 * mode, re-initializing the menu, mission and crystal sale parts when leaving edit mode. The shop
 * badge count is computed in full by UpdateShopTotalCountIcon from the layout edit target and then
 * bumped by UpdateShopCountIcon, both sharing shopBadgeCount.
 */
using System;
using UnityEngine;
using UniLinq;
using Model;

/// <summary>
/// The Ingame panel UI.
/// </summary>
public class IngamePanel : BaseUI
{
	public UserStatusWidget Status						{ get { return status; } }
	public UserRankWidget Rank							{ get { return rank; } }
	public IngameMenuWidget Menu						{ get { return menu; } }
	public ParadeSummaryView ParadeSummary				{ get { return paradeSummary; } }
	public BalloonSummaryView BalloonSummary			{ get { return balloonSummary; } }
	public BusinessSummaryView BusinessSummary			{ get { return businessSummary; } }
	public UIButton ShopButton							{ get { return shopButton; } }
	public UIButton HomeButton							{ get { return homeButton; } }
	public LayoutEditPanel LayoutEdit					{ get { return layoutEdit; } }

	[SerializeField] private UserStatusWidget status;
	[SerializeField] private IngameMenuWidget menu;
	[SerializeField] private SocialMissionWidget mission;
	[SerializeField] private UserRankWidget rank;
	[SerializeField] private FriendStatusWidget friendStatus;
	[SerializeField] private GameObject eventSummary;
	[SerializeField] private ParadeSummaryView paradeSummary;
	[SerializeField] private BalloonSummaryView balloonSummary;
	[SerializeField] private BusinessSummaryView businessSummary;
	[SerializeField] private CrystalTimeSaleButton crystalTimeSaleButton;
	[SerializeField] private UIButton shopButton;
	[SerializeField] private GameObject newIconInShopButton;
	[SerializeField] private GameObject countIconInShopButton;
	[SerializeField] private UIButton homeButton;
	[SerializeField] private LayoutEditPanel layoutEdit;

	/// <summary>
	/// Set only by InitializeForMyTerritory; OnShopButtonClicked calls it without a null check, so
	/// that initializer must run first.
	/// </summary>
	private System.Action onShopButtonClick;
	/// <summary>
	/// Running badge total shared by the two shop count methods: the total method recomputes it,
	/// the per-facility method adds to it.
	/// </summary>
	private int shopBadgeCount;

	/// <summary>
	/// Initializes panel.
	/// </summary>
	/// <param name="onShopButtonClick">On shop button click event listener.</param>
	public void InitializeForMyTerritory(System.Action onShopButtonClick)
	{
		this.onShopButtonClick = onShopButtonClick;

		// My territory specific
		status.Initialize(false, () => CloseAllUI());
		// false selects the full menu, so all menu buttons are shown for the player's own
		// territory.
		menu.Initialize(false, () => CloseAllUI());
		mission.Initialize();
		rank.gameObject.SetActive(true);
		rank.Initialize();
		friendStatus.gameObject.SetActive(false);
		shopButton.gameObject.SetActive(true);
		homeButton.gameObject.SetActive(false);
		UpdateCrystalSale();
		layoutEdit.Initialize(false);
	}

	/// <summary>
	/// Initializes panel.
	/// </summary>
	public void InitializeForOtherTerritory()
	{
		// Other territory specific
		status.Initialize(true, () => CloseAllUI());
		// true selects the minimum menu, hiding the setting, layout and similar buttons for
		// another territory.
		menu.Initialize(true, () => CloseAllUI());
		mission.gameObject.SetActive(false);
		friendStatus.gameObject.SetActive(true);
		friendStatus.Initialize(() => CloseAllUI());
		rank.gameObject.SetActive(false);
		shopButton.gameObject.SetActive(false);
		homeButton.gameObject.SetActive(true);
		UpdateCrystalSale();
		layoutEdit.Initialize(false);
	}

	public void UpdateCrystalSale()
	{
		status.UpdateCrystalSale();

		var cur = GameTime.Now;
		// The crystal sale button is initialized only while the game clock is before BuyStopTime;
		// at or after it the button is hidden.
		if (cur < Game.Config.BuyStopTime) {
			// Crystal time sale button is activated.
			crystalTimeSaleButton.Initialize(() => CloseAllUI());
		} else {
			// Crystal time sale button is deactivated.
			crystalTimeSaleButton.gameObject.SetActive(false);
		}
	}

	public void SetActiveParadeSummary(bool isActive)
	{
		paradeSummary.gameObject.SetActive(isActive);
	}

	public void SetActiveBusinessSummary(bool isActive)
	{
		businessSummary.gameObject.SetActive(isActive);
		if (isActive) businessSummary.UpdateView();
	}

	public void SetActiveNewIcon(bool isActive)
	{
		newIconInShopButton.SetActive(isActive);
	}

	public void UpdateShopTotalCountIcon()
	{
		// With no layout being edited there is nothing to count, so the icon is hidden.
		if (IngameController.Layout.EditTarget == null) {
			countIconInShopButton.SetActive(false);
			return;
		}

		countIconInShopButton.SetActive(true);

		var ma = MstShop.FindAllAvailableByCategory(MstShop.Categories.Farm);
		var mb = MstShop.FindAllAvailableByCategory(MstShop.Categories.Manufacturer);
		var mc = MstShop.FindAllAvailableByCategory(MstShop.Categories.Tree);

		shopBadgeCount = 0;
		// Sum of the stock counts the edit target holds for the facility of each available shop
		// item in the Farm, Manufacturer and Tree categories.
		shopBadgeCount += ma.Sum(i => IngameController.Layout.EditTarget.FindStocks(i.MstFacility.Id).Count);
		shopBadgeCount += mb.Sum(i => IngameController.Layout.EditTarget.FindStocks(i.MstFacility.Id).Count);
		shopBadgeCount += mc.Sum(i => IngameController.Layout.EditTarget.FindStocks(i.MstFacility.Id).Count);
		if (shopBadgeCount <= 0) {
			countIconInShopButton.SetActive(false);
			return;
		}
		// The label caps at two digits: 99 shows "99", and 100 or more shows "99+".
		countIconInShopButton.GetComponentInChildren<UILabel>().text = shopBadgeCount < 100 ? shopBadgeCount.ToString() : "99+";
	}

	public void UpdateShopCountIcon(MstFacility mstFacility)
	{
		// The icon is shown first and hidden again below if the running count is still zero or
		// less.
		countIconInShopButton.SetActive(true);
		var shop = MstShop.FindByFacilityID(mstFacility.Id);
		if(shop.Category == MstShop.Categories.Farm ||
			shop.Category == MstShop.Categories.Manufacturer ||
			shop.Category == MstShop.Categories.Tree) {
			// Only Farm, Manufacturer and Tree facilities add to the count, building on the last
			// total. Example: total 5 plus one Farm facility gives 6.
			shopBadgeCount++;
		}
		if (shopBadgeCount <= 0) {
			countIconInShopButton.SetActive(false);
			return;
		}
		countIconInShopButton.GetComponentInChildren<UILabel>().text = shopBadgeCount < 100 ? shopBadgeCount.ToString() : "99+";
	}

	public void SetActiveLayoutEdit(bool isActive)
	{
		status.Initialize(isActive, () => CloseAllUI());
		rank.gameObject.SetActive(!isActive);
		friendStatus.gameObject.SetActive(false);
		eventSummary.SetActive(!isActive);
		// The shop stays visible and home hidden in both modes.
		shopButton.gameObject.SetActive(true);
		homeButton.gameObject.SetActive(false);

		// Entering edit mode hides the menu, mission and crystal sale button; leaving it shows
		// them again and re-initializes them with own-territory settings.
		if (isActive) {
			menu.gameObject.SetActive(false);
			mission.gameObject.SetActive(false);
			crystalTimeSaleButton.gameObject.SetActive(false);
		}
		else {
			menu.gameObject.SetActive(true);
			menu.Initialize(false, () => CloseAllUI());
			mission.gameObject.SetActive(true);
			mission.Initialize();
			UpdateCrystalSale();
		}
		layoutEdit.Initialize(isActive);
	}

	public void OnShopButtonClicked()
	{
		onShopButtonClick();
	}

	public void OnHomeButtonClicked()
	{
		// All UI is closed before returning home.
		CloseAllUI();
		IngameController.Instance.BackToHome();
	}

	private void CloseAllUI()
	{
		SingletonBehaviour<UIManager>.Instance.CloseAllUI();
	}
}
