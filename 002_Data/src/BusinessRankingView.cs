/*
 * Paged leaderboard with two categories, business points and support points. Each load locks the
 * UI, shows a loading icon and asks BusinessRankingModel for a page. The success and conflict
 * callbacks unlock the UI, clear the icon and rebuild the grid from currentPageData. They then
 * rewire the pager so that page turns call LoadRankings again. currentCategory starts at
 * BusinessPoint, the enum default, so Initialize loads that ranking first.
 */
using System;
using UnityEngine;

public class BusinessRankingView : BaseUI
{
	public enum Category
	{
		BusinessPoint,
		SupportPoint,
	}

	[SerializeField] private PagerItem pager;
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private GameObject loadingIconPos;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UILabel totalingLabel;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIButton businessPointButton;
	[SerializeField] private UIButton supportPointButton;
	private Category currentCategory;
	private BusinessRankingModel.Page currentPageData;
	private ConfirmWindow rankConfirmWindow;
	/// <summary>
	/// True only for loads requested with a user id, that is the jump to the player's own position.
	/// Page turns and category changes set it back to false.
	/// </summary>
	private bool isSelfRanking;

	public void Initialize()
	{
		LoadRankings();
	}

	// 現在のカテゴリーに応じてボタンを変更
	private void ButtonUpdate()
	{
		switch (currentCategory)
		{
			case Category.BusinessPoint:
				businessPointButton.normalSprite = "AffirmationSmallButton";
				supportPointButton.normalSprite = "SubSmallButton";
				break;

			case Category.SupportPoint:
				supportPointButton.normalSprite = "AffirmationSmallButton";
				businessPointButton.normalSprite = "SubSmallButton";
				break;
		}
	}

	private void UpdateView()
	{
		totalingLabel.gameObject.SetActive(false);

		Util.DeleteAllChildren(grid.transform);

		// ランキングデータなしの場合はPagerとnullを設定。
		if (currentPageData.rankings == null)
		{
			totalingLabel.gameObject.SetActive(true);
			grid.Reposition();
			scrollView.ResetPosition();
			SetupPager();
			return;
		}

		// 取得したデータをインスタンスしてタイトルをセット
		BusinessRankingListItem selfRankingItem = null;
		var rankings = currentPageData.rankings;

		for (var i = 0; i < rankings.Count; ++i)
		{
			var item = Util.InstantiateTo<BusinessRankingListItem>(grid.gameObject, itemPrefab);
			// The zero-padded rank gives names such as "item0000042" for rank 42, so the names
			// compare in rank order as strings for ranks up to seven digits.
			item.gameObject.name = string.Format("item{0:0000000}", rankings[i].rankNum);
			item.Initialize(rankings[i], currentCategory);
			if (Game.User.Id == rankings[i].player.id)
			{
				selfRankingItem = item;
			}
		}

		grid.Reposition();
		scrollView.ResetPosition();

		// This applies only when jumping to the player's own ranking and that row is on the page.
		// After ResetPosition, moving by the negative of the row's local offset brings the row to
		// where the grid origin sits.
		if (isSelfRanking && selfRankingItem != null)
		{
			scrollView.MoveRelative(-selfRankingItem.transform.localPosition);
		}

		SetupPager();
	}

	// 共通処理
	private void LoadRankings(int? pageNum = null, int? userId = null)
	{
		isSelfRanking = userId.HasValue;

		LoadingIcon.InstantiateTo(loadingIconPos, false);
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

		switch (currentCategory)
		{
			case Category.BusinessPoint:
				BusinessRankingModel.PointRanking(pageNum, userId, OnLoadSuccess, OnLoadConflict);
				break;

			case Category.SupportPoint:
				BusinessRankingModel.SupportRanking(pageNum, userId, OnLoadSuccess, OnLoadConflict);
				break;
		}

		// Runs as soon as the request is sent, so the category highlight changes before the data
		// arrives.
		ButtonUpdate();
	}

	private void OnLoadSuccess(BusinessRankingModel.Page page)
	{
		if (AlreadyDestroyed()) return;
		SingletonBehaviour<UIManager>.Instance.Unlock();

		currentPageData = page;

		Util.DeleteAllChildren(loadingIconPos.transform);
		UpdateView();
	}

	private void OnLoadConflict(string message)
	{
		if (AlreadyDestroyed()) return;
		SingletonBehaviour<UIManager>.Instance.Unlock();

		// In self mode, a failed lookup opens an OK window only if none is open yet, and the page
		// already held is drawn again. Otherwise the page data is replaced by a newly constructed
		// Page.
		if (isSelfRanking)
		{
			if (rankConfirmWindow == null)
			{
				rankConfirmWindow = ConfirmWindow.GenerateOK(message);
			}
		}
		else
		{
			currentPageData = new BusinessRankingModel.Page();
		}

		Util.DeleteAllChildren(loadingIconPos.transform);
		UpdateView();
	}

	public void OnGotToSelfRanking()
	{
		LoadRankings(userId: Game.User.Id);
	}

	public void OnSelectBusinessPoint()
	{
		// 同じカテゴリーの場合は処理しない。
		if (currentCategory == Category.BusinessPoint) { return; }

		currentCategory = Category.BusinessPoint;
		// Loads with no page number and no user id, which also leaves self mode.
		LoadRankings();
	}

	public void OnSelectSupportPoint()
	{
		// 同じカテゴリーの場合は処理しない。
		if (currentCategory == Category.SupportPoint) { return; }

		currentCategory = Category.SupportPoint;
		LoadRankings();
	}

	private void SetupPager()
	{
		pager.Initialize(currentPageData.current, currentPageData.max);

		// Both directions share one handler because the pager passes the target page number. The
		// handlers are reassigned on every redraw.
		Action<int> pageChangeAction = (pageNum) =>
		{
			LoadRankings(pageNum: pageNum);
		};

		pager.onNextPage = pageChangeAction;
		pager.onPrevPage = pageChangeAction;
	}
}
