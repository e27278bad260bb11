/*
 * Shows a paged list of friend noble demands, lets the player hand over owned items or costume
 * colors for one, and applies the rewards on the client. Start sets the title and pager callbacks,
 * then LoadModels fetches a page; the loaded page is stored in pagerModel and UpdateView builds
 * one row per entry. Selecting a row checks the owned amount and opens a confirm window whose
 * deliver callback sends the request. On success DeliverResult grants rewards, lowers the owned
 * stock and refreshes the matching row. The pager callbacks reuse LoadModels and check bounds
 * against the last loaded page.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class ParadeFriendNobleDemandView : NavigationUI
{
	[SerializeField]
	private GameObject loadingIconPos;
	[SerializeField]
	private UILabel nothingHelpLabel;
	[SerializeField]
	private GameObject contents;
	[SerializeField]
	private Prefab itemPrefab;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private PagerItem pagerItem;

	/// <summary>
	/// Last loaded page, set only when a load completes; UpdateView and the next-page bound check
	/// read it.
	/// </summary>
	private FriendParadeNobleDemandPagerModel pagerModel;
	/// <summary>
	/// Rows of the current page, kept so a delivery result can find the row showing the same
	/// demand.
	/// </summary>
	private List<ParadeFriendNobleDemandItem> items = new List<ParadeFriendNobleDemandItem> ();

	private void Start ()
	{
		var titleNavBar = NavigationBar as UITitleNavigationBar;
		titleNavBar.SetTitle (Localization.Get ("ParadeFriendNobleDemandView.Navigation.Text"));
		SetupPager ();
		LoadModels (1);
	}

	private void LoadModels (int page)
	{
		// The empty label and the list are hidden and the pager buttons disabled while the request
		// runs, so the pager cannot start a second load until this one completes.
		nothingHelpLabel.gameObject.SetActive (false);
		contents.SetActive (false);
		pagerItem.SetButtonEnable (false);
		var loadingIcon = LoadingIcon.InstantiateTo (loadingIconPos, false, LoadingIcon.Type.Default);
		FriendParadeNobleDemandModel
			.Index (page)
			.Done (m => {
				loadingIcon.Destroy ();
				pagerItem.SetButtonEnable (true);
				pagerModel = m;
				UpdateView ();
		})
			.AddTo (this);
	}

	private void UpdateView ()
	{
		// An empty page shows only the help label; contents stays hidden from LoadModels, and the
		// earlier rows and pager numbers are not touched.
		if (pagerModel.Entries.Count <= 0) {
			nothingHelpLabel.gameObject.SetActive (true);
			return;
		}

		// Old rows are destroyed and the list cleared before building, so items holds only this
		// page's rows.
		grid.transform.DeleteAllChildren ();
		items.Clear ();

		contents.SetActive (true);
		foreach (var nobleDemand in pagerModel.Entries) {
			var item = itemPrefab.InstantiateTo<ParadeFriendNobleDemandItem> (grid.transform);
			// Each row gets the amount owned when it is built; DeliverResult refreshes it later
			// with the new amount.
			item.Initialize (nobleDemand, PossessioningAmount (nobleDemand));
			item.onSelect = OnSelect;
			items.Add (item);
		}
		grid.Reposition ();
		scrollView.ResetPosition ();

		pagerItem.Initialize (pagerModel.CurrentPage, pagerModel.TotalPages);
	}

	private void SetupPager ()
	{
		pagerItem.Initialize (0, 0);
		pagerItem.onPrevPage = OnPagerPrevPage;
		pagerItem.onNextPage = OnPagerNextPage;
	}

	private void OnSelect (FriendParadeNobleDemandModel nobleDemand)
	{
		// When zero (or less) is owned, an OK message is shown instead, so the confirm window only
		// opens with a positive owned amount.
		var possessioningAmount = PossessioningAmount (nobleDemand);
		if (possessioningAmount <= 0) {
			ConfirmWindow.GenerateOK (Localization.Get ("ParadeFriendNobleDemandView.Nothing.Message"));
			return;
		}

		var confirmWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeFriendNobleDemandConfirmWindow> ();
		confirmWindow.Initialize (nobleDemand, possessioningAmount);
		confirmWindow.onDeliver = OnDeliver;
	}

	private void OnDeliver (FriendParadeNobleDemandModel nobleDemand, int amount)
	{
		// The request runs under a transparent UI lock; a conflict response only shows its message
		// and changes no local state.
		nobleDemand
			.Deliver (amount)
			.WithLock (UIManager.LockType.Transparent)
			.Done (m => {
				DeliverResult (m, amount);
			})
			.Conflict (msg => {
				ConfirmWindow.GenerateOK (msg);
			})
			.AddTo (this);
	}

	private void DeliverResult (FriendParadeNobleDemandModel nobleDemand, int amount)
	{
		// Rewards and stock are applied on the client from the returned model, then the row is
		// found by model, not by index; if no row matches, only the user data changes.
		GainReward (nobleDemand, amount);
		DecreasePossessioningAmount (nobleDemand, amount);

		var item = items.Find (i => i.HasModel (nobleDemand));
		if (item != null) {
			item.Delivered (PossessioningAmount (nobleDemand));
		}
	}

	private void GainReward (FriendParadeNobleDemandModel nobleDemand, int amount)
	{
		// Every reward icon starts at the world origin and homes toward its counter; each reward
		// is computed from the delivered amount and only positive values are applied.
		var origin = Vector3.zero;

		var paradePoint = nobleDemand.FriendParadePoint (amount);
		var rankPoint = nobleDemand.RankPoint (amount);
		var exp = nobleDemand.Exp (amount);
		var money = nobleDemand.Money (amount);
		if (paradePoint > 0) {
			Game.User.ParadeBundle.Summary.AddTotalPoint (paradePoint);
			var homingTransform = IngameController.Instance.IngameUIRoot.paradeSummaryTransform;
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingParadeCheerPointIcon (origin, homingTransform, paradePoint);
		}
		if (rankPoint > 0) {
			IngameController.Instance.AddRankPoint (rankPoint, origin, IconLauncher.Type.Homing);
		}
		if (exp > 0) {
			IngameController.Instance.AddExp (exp, origin, IconLauncher.Type.Homing);
		}
		if (money > 0) {
			Game.User.Money += money;
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon (origin, money);
		}
	}

	private int PossessioningAmount (FriendParadeNobleDemandModel nobleDemand)
	{
		// A demand with MstItem wants an item, looked up by master ID among the user's items;
		// otherwise it wants a costume in one color, and the owned count of that color is
		// returned.
		if (nobleDemand.MstItem != null) {
			return Game.User.Items.FindByMstID (nobleDemand.MstItem.Id).amount;
		}

		var costume = Game.User.Costumes.FindByMstCostume (nobleDemand.MstCostume);
		return costume.AmountOfColor (nobleDemand.MstCostumeColor);
	}

	private void DecreasePossessioningAmount (FriendParadeNobleDemandModel nobleDemand, int amount)
	{
		// Takes the same branch as PossessioningAmount, so the stock that was reported is the
		// stock reduced.
		if (nobleDemand.MstItem != null) {
			var model = Game.User.Items.FindByMstID (nobleDemand.MstItem.Id);
			model.DecreaseAmount (amount);
			return;
		}

		Game.User.Costumes.DecreaseAmount (nobleDemand.MstCostume, nobleDemand.MstCostumeColor, amount);
	}

	private void OnPagerPrevPage (int page)
	{
		// Pages start at 1, so a page of 0 or less is ignored.
		if (page <= 0) {
			return;
		}
		LoadModels (page);
	}

	private void OnPagerNextPage (int page)
	{
		// Bound by the last loaded page count; with TotalPages 3, a request for page 4 is dropped.
		if (page > pagerModel.TotalPages) {
			return;
		}
		LoadModels (page);
	}
}
