/*
 * Lists praise summaries that have not been received yet, one page at a time. LoadPage clears the
 * grid, shows a loading icon and requests a page from the server. The returned pager model is
 * stored and drives the page controls, the empty label, the receive buttons and one row per entry.
 * Bulk receive opens a rewards window built from that pager. When the window reports a receipt,
 * the list reloads a page that still exists. Clicks to visit another house are passed on through
 * onGotoOtherButtonClicked.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class NurseryPraiseUnreceivedContents : MonoBehaviour
{
	[SerializeField] Prefab listItemPrefab;
	[SerializeField] UIGrid grid;
	[SerializeField] GameObject receiveButtonObejct;
	[SerializeField] GameObject noneLabelObject;
	[SerializeField] GameObject pagerItemPosition;
	[SerializeField] Prefab pagerItemPrefab;
	[SerializeField] GameObject loadingIconPosition;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIScrollBar scrollBar;
	[SerializeField] GameObject bulkReceiveButtonObject;

	PagerItem pagerItem;
	NurseryPraisePagerModel page;
	LoadingIcon loadingIcon;

	public Action<int> onGotoOtherButtonClicked;


	public void Initialize()
	{
		// The pager control is instantiated only once and reused across Initialize calls.
		if (pagerItem == null) {
			pagerItem = pagerItemPrefab.InstantiateTo<PagerItem>(pagerItemPosition.transform);
		}
		pagerItemPosition.SetActive(false);
		noneLabelObject.SetActive(false);
		bulkReceiveButtonObject.SetActive(false);
		// Every Initialize restarts the list at page 1.
		LoadPage(1);
	}

	void OnReceived()
	{
		// After receiving, the current page reloads unless it was the last page, in which case the
		// page before it loads, never below 1. Page 2 of 3 reloads page 2, page 3 of 3 loads page
		// 2, and page 1 of 1 reloads page 1.
		var nextPage = page.CurrentPage != page.TotalPages
							? page.CurrentPage
							: Math.Max(1, page.CurrentPage - 1);
		LoadPage(nextPage);
	}

	void LoadPage(int page)
	{
		grid.transform.DeleteAllChildren();
		scrollBar.gameObject.SetActive(false);
		CreateLoadingIcon();
		NurseryPraiseSummaryModel.Index(false, page)
			.WithLock(UIManager.LockType.Transparent)
			.Done(pager => {
					pagerItemPosition.SetActive(true);
					this.page = pager;
					DestroyLoadingIcon();
					UpdateView();
				})
			.Conflict(msg => ConfirmWindow.GenerateOK(msg))
			.AddTo(this);
	}

	void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false, LoadingIcon.Type.Default);
		loadingIconPosition.SetActive(true);
	}

	void DestroyLoadingIcon()
	{
		loadingIconPosition.SetActive(false);
		loadingIcon.Destroy();
	}

	void UpdateView()
	{
		// A null pager result is shown as an empty list: only the none label appears.
		if (page == null) {
			noneLabelObject.SetActive(true);
			return;
		}
		SetupPager(page.CurrentPage, page.TotalPages);

		noneLabelObject.SetActive(page.Entries.Count <= 0);
		bulkReceiveButtonObject.SetActive(page.Entries.Count > 0);
		receiveButtonObejct.SetActive(page.Entries.Count > 0);
		if (page.Entries.Count > 0) {
			GenerateItems(page.Entries);
		}
	}

	void GenerateItems(List<NurseryPraiseSummaryModel> summaries)
	{
		for (int i = 0; i < summaries.Count; i++) {
			var item = listItemPrefab.InstantiateTo<NurseryPraiseUnreceivedListItem>(grid.transform);
			item.name = i.ToString("D4") + "_" + item.name;
			item.Initialize(summaries[i]);
			item.onGotoOtherButtonClicked = OnGotoOtherButtonClicked;
		}

		scrollBar.gameObject.SetActive(true);
		grid.repositionNow = true;
		grid.Reposition();
		scrollView.ResetPosition();
	}

	void SetupPager(int currentPage, int maxPage)
	{
		// A total of zero pages is shown as one page; currentPage 1 with maxPage 0 becomes
		// Initialize(1, 1).
		if (maxPage == 0) {
			pagerItem.Initialize(currentPage, 1);
		} else {
			pagerItem.Initialize(currentPage, maxPage);
		}

		// Both directions reload through LoadPage with the page number that the pager supplies.
		pagerItem.onNextPage = OnChangePage;
		pagerItem.onPrevPage = OnChangePage;
		pagerItemPosition.SetActive(true);
	}

	void OnChangePage(int page)
	{
		LoadPage(page);
	}

	void OnGotoOtherButtonClicked(int id)
	{
		if (onGotoOtherButtonClicked != null) {
			onGotoOtherButtonClicked(id);
		}
	}

	/// ボタン
	public void OnBulkReceiveButtonClicked()
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<NurseryPraiseBulkRewardsWindow>();
		// Uses the ids from the last loaded pager. OnReceived refreshes the list once the window
		// reports that rewards were received.
		window.Initialize(page.PraiserIds, page.SummaryIds);
		window.onReceived = OnReceived;
	}

	public void SwitchPager(bool enable)
	{
		pagerItemPosition.SetActive(enable);
	}
}
