/*
 * Shows one tab of received praise summaries, page by page. Initialize creates the pager once and
 * calls LoadTab. LoadTab reloads the page that was last shown, or page 1 on the first load.
 * LoadPage clears the grid, shows a loading icon and requests that page. On success it stores the
 * pager model and UpdateView sets the pager and builds the rows. The pager's next and prev buttons
 * both lead back to LoadPage. Row clicks bubble out through onGotoOtherButtonClicked with a user
 * id.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class NurseryPraiseReceivedContents : MonoBehaviour
{
	[SerializeField] Prefab listItemPrefab;
	[SerializeField] UIGrid grid;
	[SerializeField] GameObject noneLabelObject;
	[SerializeField] GameObject pagerItemPosition;
	[SerializeField] Prefab pagerItemPrefab;
	[SerializeField] GameObject loadingIconPosition;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIScrollBar scrollBar;

	public Action<int> onGotoOtherButtonClicked;

	// ローディング表示
	private LoadingIcon loadingIcon;

	private PagerItem pagerItem;
	/// <summary>
	/// Holds the last loaded page model. It stays null until the first request succeeds.
	/// </summary>
	private NurseryPraisePagerModel page;

	/// <summary>
	/// タブに表示されるコンテンツの初期化
	/// </summary>
	public void Initialize()
	{
		// The pager is created only on the first Initialize and reused on later calls.
		if (pagerItem == null)
			pagerItem = pagerItemPrefab.InstantiateTo<PagerItem>(pagerItemPosition.transform);
		pagerItemPosition.SetActive(false);
		noneLabelObject.SetActive(false);
		LoadTab();
	}

	/// <summary>
	/// タブのデータを再読み込みする
	/// </summary>
	private void LoadTab()
	{
		// When a page was loaded before, the pager is set from the old values right away, so it is
		// usable while that same page reloads.
		if (page != null)
		{
			SetupPager(page.CurrentPage, page.TotalPages);
			LoadPage(page.CurrentPage);
		}
		else
		{
			LoadPage(1);
		}
	}

	/// <summary>
	/// 指定したページのデータを取得する
	/// </summary>
	/// <param name="page">ページ</param>
	private void LoadPage(int page)
	{
		Util.DeleteAllChildren(grid.transform);
		// The scroll bar stays hidden until GenerateItems shows it, so an empty page has no scroll
		// bar.
		scrollBar.gameObject.SetActive(false);
		CreateLoadingIcon();
		NurseryPraiseSummaryModel.Index(true, page)
			.WithLock(UIManager.LockType.Transparent)
			.Done(pager =>
			{
				pagerItemPosition.SetActive(true);
				// The lambda parameter is the pager model, and this.page is the field. The method
				// parameter page is a plain page number.
				this.page = pager;
				DestroyLoadingIcon();
				UpdateView();
			})
			.Conflict(msg => ConfirmWindow.GenerateOK(msg))
			.AddTo(this);
	}
	
	// ローディングアイコンの生成
	private void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false);
		loadingIconPosition.SetActive(true);
	}

	// ローディングアイコンの削除
	private void DestroyLoadingIcon()
	{
		loadingIconPosition.SetActive(false);
		loadingIcon.Destroy();
	}

	/// <summary>
	/// コンテンツの表示、非表示処理
	/// </summary>
	private void UpdateView()
	{
		if (page == null)
		{
			noneLabelObject.SetActive(true);
			return;
		}
		SetupPager(page.CurrentPage, page.TotalPages);
		// An empty page shows the none label and builds no rows.
		noneLabelObject.SetActive(page.Entries.Count <= 0);
		if (page.Entries.Count > 0)
			GenerateItems(page.Entries);
	}

	/// <summary>
	/// アイテムの描画
	/// </summary>
	/// <param name="summaries">お祝い情報の集合</param>
	private void GenerateItems(List<NurseryPraiseSummaryModel> summaries)
	{
		for (int i = 0; i < summaries.Count; i++)
		{
			var instance = listItemPrefab.InstantiateTo<NurseryPraiseReceivedListItem>(grid.transform);
			// The index is zero-padded, for example 12 gives "0012_", so row names compare in
			// index order.
			instance.name = i.ToString("D4") + "_" + instance.name;
			instance.Initialize(summaries[i]);
			instance.onGotoOtherButtonClicked = OnGotoOtherButtonClicked;
		}
		scrollBar.gameObject.SetActive(true);
		grid.repositionNow = true;
		grid.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// ページャの生成
	/// </summary>
	/// <param name="currentPage">現在のページ</param>
	/// <param name="maxPage">最後のページ</param>
	private void SetupPager(int currentPage, int maxPage)
	{
		// A zero total is passed as 1. For example, CurrentPage 1 with TotalPages 0 becomes
		// Initialize(1, 1).
		if (maxPage == 0)
			pagerItem.Initialize(currentPage, 1);
		else
			pagerItem.Initialize(currentPage, maxPage);
		// Both buttons share one handler, which receives the target page number and reloads it.
		pagerItem.onNextPage = OnChangePage;
		pagerItem.onPrevPage = OnChangePage;
		pagerItemPosition.SetActive(true);
	}

	private void OnChangePage(int page)
	{
		LoadPage(page);
	}

	private void OnGotoOtherButtonClicked(int id)
	{
		if (onGotoOtherButtonClicked != null)
			onGotoOtherButtonClicked(id);
	}

	/// <summary>
	/// ページャを表示状態を設定する
	/// </summary>
	/// <param name="enable">表示するか</param>
	public void SwitchPager(bool enable)
	{
		// The next successful LoadPage turns the pager back on, whatever was set here.
		pagerItemPosition.SetActive(enable);
	}
}
