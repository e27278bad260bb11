/*
 * Paged parade ranking screen that switches between point and average-time rankings.
 * currentShowRanking picks the kind, and CurrentRanking and CurrentOwnRanking pick the matching
 * request. LoadRanking or LoadOwnRanking fetch that request behind a loading icon and a
 * transparent UI lock, replace the grid rows and reset the pager. Pager page changes reload the
 * chosen page, and the own-ranking load also scrolls to the user's row.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParadeRankingView : BaseUI
{
	[SerializeField] UIToggle rankingToggle;
	[SerializeField] UIToggle averageTimeToggle;
	[SerializeField] UnityEngine.GameObject loadingIconPos;
	[SerializeField] UIGrid grid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] Prefab rankingItem;
	[SerializeField] PagerItem pager;
	[SerializeField] UILabel paradeCount;

	public void Initialize()
	{
		// Next and previous both land in OnChangePage because the pager passes the target page
		// number.
		pager.onNextPage = OnChangePage;
		pager.onPrevPage = OnChangePage;

		paradeCount.color = Color.white;
		paradeCount.text = ParadeDecorator.TotalCount(EvtParade.Current, Game.User.ParadeBundle.Summary);

		LoadRanking();
	}

	/// <summary>
	/// Uses the visibility check rather than the active check, and closes the base UI when it
	/// fails.
	/// </summary>
	private bool CheckEventEnd() {
		if (!ParadeManager.CheckVisible()) {
			navigation.BaseUI.Close ();
			return false;
		}

		return true;
	}

	public void OnPointRankingButtonClicked()
	{
		if (!CheckEventEnd()) return;

		// True selects point ranking and false selects average time; the first page is loaded
		// again after switching.
		currentShowRanking = true;
		LoadRanking();
	}

	public void OnAverageTimeRankingButtonClicked()
	{
		if (!CheckEventEnd()) return;

		currentShowRanking = false;
		LoadRanking();
	}

	public void OnOwnRankingButtonClicked()
	{
		if (!CheckEventEnd()) return;

		LoadOwnRanking();
	}

	/// <summary>
	/// ランキング取得メソッド取得
	/// </summary>
	/// <returns>現在のランキング一覧</returns>
	/// <param name="page">取得したいページ</param>
	private UniPromise.Promise<ParadeRankingModel> CurrentRanking(int page)
	{
		if (IsPointRanking)
		{
			return ParadeRankingModel.PointRanking(page);
		}
		else
		{
			return ParadeRankingModel.AverageTimeRanking(page);
		}
	}

	private UniPromise.Promise<ParadeRankingModel> CurrentOwnRanking()
	{
		if (IsPointRanking)
		{
			return ParadeRankingModel.OwnPointRanking();
		}
		else
		{
			return ParadeRankingModel.OwnAverageTimeRanking();
		}
	}

	/// <summary>
	/// 指定したランキングページをロードする
	/// </summary>
	/// <param name="page">ページ番号.</param>
	private void LoadRanking(int page = 1)
	{
		LoadingIcon icon = LoadingIcon.InstantiateTo(loadingIconPos.transform, false);
		// On success the old rows are removed before the new ones are added, then the pager gets
		// the current and max pages. On conflict the icon is removed and the message is shown, and
		// the old rows are kept.
		CurrentRanking(page)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => grid.transform.DeleteAllChildren())
			.Done(ranking => InstantiateToRankingItems(ranking.Rankings))
			.Done(ranking => pager.Initialize(ranking.Current, ranking.Max))
			.Done(_ => icon.Destroy())
			.Conflict(message => {
				icon.Destroy();
				ConfirmWindow.GenerateOK(message, (string)null);
			});
	}

	/// <summary>
	/// 「自分の順位へ」ロードする
	/// </summary>
	private void LoadOwnRanking()
	{
		LoadingIcon icon = LoadingIcon.InstantiateTo(loadingIconPos.transform, false);
		CurrentOwnRanking()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => grid.transform.DeleteAllChildren())
			.Done(ranking => InstantiateToRankingItems(ranking.Rankings))
			.Done(ranking => pager.Initialize(ranking.Current, ranking.Max))
			.Done(ranking => ScrollOwnPosition(ranking.Rankings))
			.Done(_ => icon.Destroy())
			.Conflict(message => {
				icon.Destroy();
				ConfirmWindow.GenerateOK(message, (string)null);
			});
	}

	private void InstantiateToRankingItems(List<ParadeRankingRecordModel> models)
	{
		// The category is read once, so all rows of this load share it.
		ParadeRankingItem.Category category = IsPointRanking ? ParadeRankingItem.Category.Point : ParadeRankingItem.Category.AverageTime;

		foreach (var model in models)
		{
			ParadeRankingItem item = rankingItem
				.InstantiateTo<ParadeRankingItem>(grid.transform);
			// Named by rank padded to seven digits, e.g. rank 42 gives "item0000042".
			item.gameObject.name = string.Format("item{0:0000000}", model.RankNum);
			item.Initialize(model, category);
		}
		grid.Reposition();

		scrollView.ResetPosition();
	}

	/// <summary>
	/// 「あなたの順位」までスクロールする
	/// </summary>
	/// <param name="models">Models.</param>
	private void ScrollOwnPosition(List<ParadeRankingRecordModel> models)
	{
		foreach (ParadeRankingItem item in grid.GetComponentsInChildren<ParadeRankingItem>())
		{
			if (item.Model.Player.Id == Game.User.Id)
			{
				// Moving the scroll view by the negated local position brings the user's row to
				// the content origin; without a matching row nothing scrolls.
				scrollView.MoveRelative(-item.transform.localPosition);
				break;
			}
		}
	}

	/// <summary>
	/// Starts as true, so the screen opens on point ranking.
	/// </summary>
	private bool currentShowRanking = true;

	private bool IsPointRanking { get { return currentShowRanking; } }
	private bool IsAverageRanking { get { return !currentShowRanking; } }

	private void OnChangePage(int page)
	{
		LoadRanking(page);
	}
}
