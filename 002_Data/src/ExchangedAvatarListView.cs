/*
 * Pages through the avatars a friend has received from or sent to the user, with one tab for each
 * direction. Switching tab or page calls LoadPage. LoadPage clears the grid, locks the tabs and
 * pager behind a loading icon, and asks friendModel for one page. When the page arrives it is
 * cached in receivedPage or sentPage, the controls are unlocked and the view is rebuilt.
 * currentTab decides which cache GetCurrentPage, the title and the empty message use. Initialize
 * must run first, because it sets up the tabs, pager and title bar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangedAvatarListView : NavigationUI
{
	[SerializeField]
	private ExchangedTab receivedTab;
	[SerializeField]
	private ExchangedTab sentTab;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private UILabel noneLabel;
	[SerializeField]
	private Prefab listItemPrefab;
	[SerializeField]
	private Prefab pagerItemPrefab;
	[SerializeField]
	private GameObject pagerItemPos;
	[SerializeField]
	private GameObject loadingIconPos;

	private ExchangedAvatarListView.Tab currentTab;
	private PagerItem pagerItem;
	private LoadingIcon loadingIcon;

	private FriendModel friendModel;
	private UITitleNavigationBar titleBar;

	/// <summary>
	/// Last page loaded for each tab, or null until that tab's first load completes. It is reused
	/// when switching back, so a tab reopens on the same page.
	/// </summary>
	private AvatarPagerModel receivedPage;
	private AvatarPagerModel sentPage;

	private List<ExchangedAvatarListItem> listItems = new List<ExchangedAvatarListItem>();

	public enum Tab
	{
		Sent,
		Received,
	}

	public void Initialize(FriendModel friendModel)
	{
		this.friendModel = friendModel;
		this.currentTab = ExchangedAvatarListView.Tab.Received;

		titleBar = NavigationBar as UITitleNavigationBar;

		receivedTab.Initialize(true, friendModel.ReceivedAvatarCount);
		sentTab.Initialize(false, friendModel.SentAvatarCount);
		receivedTab.onSelect = OnSelectReceived;
		sentTab.onSelect = OnSelectSent;

		pagerItem = pagerItemPrefab.InstantiateTo<PagerItem>(pagerItemPos.transform);

		LoadTab(currentTab);
	}

	private void LoadTab(ExchangedAvatarListView.Tab tab)
	{
		if (tab == ExchangedAvatarListView.Tab.Received)
		{
			titleBar.SetTitle(Localization.Format("ExchangedAvatarListView.Received", friendModel.User.Nickname));
			receivedTab.SetActive(true);
			sentTab.SetActive(false);
		}
		else
		{
			titleBar.SetTitle(Localization.Format("ExchangedAvatarListView.Sent", friendModel.User.Nickname));
			receivedTab.SetActive(false);
			sentTab.SetActive(true);
		}

		// A cached page means the tab was shown before, so the pager is restored and that page
		// number is requested again; for example, returning to Sent on page 3 reloads page 3.
		// Otherwise the pager stays hidden and page 1 is requested.
		if (GetCurrentPage() != null)
		{
			SetupPager(GetCurrentPage().CurrentPage, GetCurrentPage().TotalPages);
			LoadPage(tab, GetCurrentPage().CurrentPage);
		}
		else
		{
			pagerItemPos.SetActive(false);
			LoadPage(tab, 1);
		}
	}

	private void LoadPage(ExchangedAvatarListView.Tab tab, int page)
	{
		ResetItems();
		receivedTab.SetActive(tab == ExchangedAvatarListView.Tab.Received);
		sentTab.SetActive(tab == ExchangedAvatarListView.Tab.Sent);
		noneLabel.gameObject.SetActive(false);

		// The lock disables both tabs and the pager until the callback runs. This keeps currentTab
		// from changing while a request is in flight, so UpdateView reads the cache that was just
		// filled.
		LockForLoad();
		if (tab == ExchangedAvatarListView.Tab.Received)
		{
			friendModel.ReceivedAvatars(page)
				.Done(pager => 
				{
					receivedPage = pager;
					UnlockForLoad();
					UpdateView();
				})
				.AddTo(this);
		}
		else
		{
			friendModel.SentAvatars(page)
				.Done(pager => 
				{
					sentPage = pager;
					UnlockForLoad();
					UpdateView();
				})
				.AddTo(this);
		}
	}

	private void ResetItems()
	{
		grid.transform.DeleteAllChildren();
		listItems.Clear();
	}

	private void LockForLoad()
	{
		CreateLoadingIcon();
		pagerItem.SetButtonEnable(false);
		receivedTab.DisableButtons();
		sentTab.DisableButtons();
	}

	private void UnlockForLoad()
	{
		DestroyLoadingIcon();
		pagerItem.SetButtonEnable(true);
		receivedTab.EnableButtons();
		sentTab.EnableButtons();
	}

	private void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPos, false, LoadingIcon.Type.Default);
		loadingIconPos.SetActive(true);
	}

	private void DestroyLoadingIcon()
	{
		loadingIconPos.SetActive(false);
		loadingIcon.Destroy();
	}

	private void UpdateView()
	{
		// A null page leaves the empty message showing and the pager hidden.
		if (GetCurrentPage() == null)
		{
			ShowNoneMessage(true);
			pagerItemPos.SetActive(false);
			return;
		}

		SetupPager(GetCurrentPage().CurrentPage, GetCurrentPage().TotalPages);
		if (GetCurrentPage().Entries.Count > 0)
		{
			CreateAvatarItem(GetCurrentPage().Entries);
			ShowNoneMessage(false);
		}
		else
		{
			ShowNoneMessage(true);
		}
	}

	private AvatarPagerModel GetCurrentPage()
	{
		if (currentTab == ExchangedAvatarListView.Tab.Received)
		{
			return receivedPage;
		}

		return sentPage;
	}

	private void ShowNoneMessage(bool isNone)
	{
		grid.gameObject.SetActive(!isNone);
		noneLabel.gameObject.SetActive(isNone);

		if (currentTab == ExchangedAvatarListView.Tab.Received)
		{
			noneLabel.text = Localization.Get("ExchangedAvatarListView.Received.None");
		}
		else
		{
			noneLabel.text = Localization.Get("ExchangedAvatarListView.Sent.None");
		}
	}

	private void CreateAvatarItem(List<AvatarModel> avatarList)
	{
		for (int i = 0; i < avatarList.Count; i++)
		{
			AvatarModel avatar = avatarList[i];
			ExchangedAvatarListItem listItem = listItemPrefab.InstantiateTo<ExchangedAvatarListItem>(grid.gameObject.transform);
			// Prefixes a four-digit index, e.g. item 7 becomes "0007_" plus the prefab name, so
			// names sort in list order for up to 10000 items.
			listItem.gameObject.name = i.ToString("D4") + "_" + listItem.gameObject.name;
			listItem.Initialize(avatar);
			listItem.onAvatarSelect = OnAvatarSelect;
		}

		grid.repositionNow = true;
		grid.Reposition();
	}

	private void SetupPager(int currentPage, int maxPage)
	{
		// A total of zero pages hides the pager and leaves its callbacks untouched.
		if (maxPage == 0)
		{
			pagerItemPos.SetActive(false);
			return;
		}

		pagerItem.Initialize(currentPage, maxPage);
		// Both directions go to OnChangePage with the target page number from the pager.
		pagerItem.onNextPage = OnChangePage;
		pagerItem.onPrevPage = OnChangePage;
		pagerItemPos.SetActive(true);
	}

	public void OnSelectReceived()
	{
		currentTab = ExchangedAvatarListView.Tab.Received;
		LoadTab(currentTab);
	}

	public void OnSelectSent()
	{
		currentTab = ExchangedAvatarListView.Tab.Sent;
		LoadTab(currentTab);
	}

	private void OnChangePage(int page)
	{
		LoadPage(currentTab, page);
	}

	/// <summary>
	/// Opens the selected avatar's widget view on top of this view's navigation stack.
	/// </summary>
	private void OnAvatarSelect(AvatarModel avatar)
	{
		var avatarWidgetView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();
		navigation.BaseUI.AddChild(avatarWidgetView, true);
		navigation.PushUI(avatarWidgetView, true);
		avatarWidgetView.Initialize(avatar);
	}
}
