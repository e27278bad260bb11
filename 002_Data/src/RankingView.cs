/*
 * Pages through rankings ten rows at a time, up to rank 100, for a genre (global or friend) and a
 * category. Fetched rows are cached per genre in RankingBundle objects. Before any page is drawn,
 * the view makes sure the bundle knows the owner's own rank index and loads it if missing;
 * UpdateView then draws the page from the cache or fetches it first. The header and footer send
 * genre, category, paging and jump-to-own-rank taps back here. Buttons are disabled during each
 * load and come back when header and footer are refreshed.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

public class RankingView : BaseUI
{
	private const int RankingCountMax = 100;

	private const int PageItemCount = 10;

	/// <summary>
	/// With 100 ranks and 10 rows per page this gives 10 pages.
	/// </summary>
	private const int PageMax = RankingCountMax/PageItemCount;
	
	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private RankingViewHeader header;

	[SerializeField]
	private RankingViewFooter footer;

	[SerializeField]
	private UILabel totalingLabel;

    [SerializeField]
    private GameObject loadingIconPos;

    private LoadingIcon loadingIcon;

	private RankingModel.Genre genreState;

	public int RankingCount {
		get {
			if (genreState == RankingModel.Genre.Friend) {
				// Example: a friend total of 0 gives 1 and a total of 250 gives 100.
				return Mathf.Clamp(Game.User.settings.friendRankingsTotalCount, 1 , RankingCountMax);
			} else {
				return RankingCountMax;
			}
		}
	}

	private Dictionary<RankingModel.Genre, RankingBundle> rankingData = new Dictionary<RankingModel.Genre, RankingBundle>();

	private RankingModel.Category categoryState = RankingModel.Category.Popularity;

	// 1から始める
	private int currentPage = 1;

	public void Initialize(RankingBundle global,RankingBundle friend)
	{
		// Dictionary.Add throws on a duplicate key, so Initialize must run only once per view;
		// RankingWindow calls it only when it creates the view.
		rankingData.Add(RankingModel.Genre.Global, global);
		rankingData.Add(RankingModel.Genre.Friend, friend);

		header.Initialize(
			onGenreButton:OnGenreButton,
			onCategoryButton:OnCategoryButton
			);

		footer.Initialize(
			onPagerButton:OnPagerButton,
			onOwnerRankingButton:OnOwnersRankingButton
			);

		GameTime forecastTime = Game.User.settings.forecastRankingFinishTime;
		// Once the stored forecast finish time has passed, every cached bundle is emptied so all
		// pages are fetched again.
		if (GameTime.Now > forecastTime) {
			ClearRankingData ();
		}

		if (IsExistOwnersRanking()) {
			UpdateView (false);
		} else {
			LoadOwnersRanking(
				onLoad:()=>{
					// A destroyed Unity object compares equal to null, so a view closed during the
					// load is not redrawn.
					if (this != null) {
						UpdateView(false);
					}
				},
				onConflict:(msg)=>{
					if (this != null) {
						UpdateView(false);
					}
				}
			);
		}
	}

	private void LoadOwnersRanking(System.Action onLoad,System.Action<string> onConflict)
	{
		// The buttons stay disabled until UpdateHeaderAndFooter turns them back on.
		SetDisableButtons ();
        if (loadingIcon == null) {
            loadingIcon = LoadingIcon.InstantiateTo(loadingIconPos,false, LoadingIcon.Type.Default);
        }

		RankingModel.LoadOwnRanking (genreState, categoryState)
			.Done (m => {
				AddOwnersRanking (m);
				onLoad ();
			})
			.Conflict (msg => {
				onConflict (msg);
			})
			.AddTo(this);
	}

	private bool IsExistOwnersRanking()
	{
		RankingBundle bundle = null;
		rankingData.TryGetValue (genreState, out bundle);
		// Asks the current genre's bundle whether it already holds the owner's index for the
		// current category.
		return bundle.ExistOwnersRankingIndex (categoryState);
	}

	private void UpdateView(bool showMyRanking)
	{
		UpdateHeaderAndFooter ();
		totalingLabel.gameObject.SetActive (false);

		if (IsAlreadyLoadRankingPage(  )) {
			GenerateItems(showMyRanking);
		} else {
            SetDisableButtons();
            // The grid is emptied so the previous page's rows do not stay visible while the new
            // page loads.
            Util.DeleteAllChildren(grid.transform);

            if (loadingIcon == null) {
                loadingIcon  = LoadingIcon.InstantiateTo(loadingIconPos,false,LoadingIcon.Type.Default);
            }

			RankingModel.LoadRankings (genreState, categoryState, currentPage)
				.Done (models => {
					RankingBundle bundle = null;
					rankingData.TryGetValue (genreState, out bundle);
					bundle.AddRankingModels (categoryState, models);

					// Refreshing header and footer here turns the buttons back on before the rows
					// are built.
					UpdateHeaderAndFooter ();

					GenerateItems(showMyRanking);
				})
				.Conflict (str => {
					// On conflict every cached row is dropped and the totaling label is shown
					// instead of any rows.
					ClearRankingData ();
					UpdateHeaderAndFooter ();
					Util.DeleteAllChildren (loadingIconPos.transform);
					totalingLabel.gameObject.SetActive (true);
					scrollView.ResetPosition ();
				})
				.AddTo (this);
		}
	}

	private bool IsAlreadyLoadRankingPage() 
	{
		var firstIndex = GetFirstIndex(currentPage);
		// Example: a friend count of 23 on page 3 checks ranks 21 to 23, while page 2 of the
		// global list checks ranks 11 to 20.
		var lastIndex = Mathf.Clamp (GetFirstIndex(currentPage + 1) - 1, 1, RankingCount);

		for (int i = firstIndex; i <= lastIndex; i ++) {
			if (!IsExistRankingData (i)) {
				return false;
			} 
		}

		return true;
	}



	private void AddOwnersRanking(RankingModel ownersRankingModel)
	{
		RankingBundle bundle = null;
		rankingData.TryGetValue (genreState, out bundle);
		int ownersRankingIndex = ownersRankingModel.Index;

		bundle.SetOwnersRankingIndex (categoryState, ownersRankingIndex);

		// An owner ranked below the top 100 is added to the category's rows so that the last page
		// can draw it after rank 100.
		if (ownersRankingIndex > RankingCountMax) {
			var models = bundle.GetRankingModels(categoryState);
			models.Add(ownersRankingModel);
		}
	}

	private void ClearRankingData ()
	{
		foreach (var bundle in rankingData.Values) {
			bundle.Clear ();
		}
	}

	private void GenerateItems (bool showOwnersRanking)
	{
		Util.DeleteAllChildren (grid.transform);
        Util.DeleteAllChildren (loadingIconPos.transform);


		// 自分の順位情報
		int ownersRankingIndex = GetOwnersRankingIndex ();

		// ランキング順位未満の情報は後から消すので、情報を取っておく。
		List<GameObject> disableItems = new List<GameObject> ();

		// プレイヤーの前後の表示が出来ない場合はshowMyRankingをfalseにする。
		if(showOwnersRanking && ownersRankingIndex <= RankingCountMax) {
			// The owner's 1-based position on the current page. Owner 43 on page 5 gives 43 - 41 +
			// 1 = 3, which is below 4, so no bottom alignment is done.
			int ownerPos = ownersRankingIndex - GetFirstIndex(currentPage) + 1;
			if (ownerPos < 4) {
				showOwnersRanking = false;
			}
		}

		// 表示する個数分取ってくる
		for (int i = 0; i < PageItemCount; i ++) {
			int rankingIndex = GetFirstIndex(currentPage) + i;
			// Stops at the first rank missing from the cache, so a short last page draws fewer
			// rows.
			if (!IsExistRankingData (rankingIndex)) {
				break;
			}

			GameObject item = InstantiateItem(rankingIndex);

			// Rows ranked after the owner are collected so RepositionItems can hide them for a
			// moment.
			if (showOwnersRanking && rankingIndex > ownersRankingIndex) {
				disableItems.Add (item);
			}
		}

		// 順位表示が最後のリストであり、かつ、オーナーの順位が100位以上である場合は
		// 101位以上の最下位へ表示する
		if (currentPage == PageMax && ownersRankingIndex > RankingCountMax) {
			InstantiateItem(ownersRankingIndex);
		}

		RepositionItems (showOwnersRanking,disableItems);
	}

	private bool IsExistRankingData(int rankingIndex)
	{
		RankingBundle bundle = null;
		List<RankingModel> models = null;

		rankingData.TryGetValue (genreState, out bundle);
		models = bundle.GetRankingModels (categoryState);

		// Matches on the model's Index, not on its position in the list.
		return models.Exists (m => m.Index == rankingIndex);
	}

	private int GetOwnersRankingIndex()
	{
		RankingBundle bundle = null;
		rankingData.TryGetValue (genreState, out bundle);
		return bundle.GetOwnersRankingIndex (categoryState);
	}

	private GameObject InstantiateItem (int rankingIndex)
	{
		RankingModel model = GetModel (rankingIndex);

		RankingListItem item = Util.InstantiateTo<RankingListItem> (grid.gameObject, itemPrefab);

		// The rank is zero-padded to three digits, for example item007.
		item.gameObject.name = string.Format ("item{0:000}", rankingIndex);

		item.Initialize (model);
		return item.gameObject;
	}

	private RankingModel GetModel (int rankingIndex)
	{
		RankingBundle bundle = null;
		rankingData.TryGetValue (genreState, out bundle);
		List<RankingModel> models = bundle.GetRankingModels (categoryState);

		// Returns null when no cached row has that index.
		return models.Find (m => m.Index == rankingIndex);
	}

	private void RepositionItems(bool showOwnersRanking, List<GameObject> disableItems)
	{
		// The grid is laid out before the scroll view is positioned.
		grid.Reposition ();
		if (showOwnersRanking) {
			// Hiding the rows after the owner makes the owner's row the bottom of the content.
			// Resetting with a Bottom pivot then lines it up with the bottom of the view, after
			// which the rows are shown again and the pivot goes back to Top.
			foreach (GameObject disableItem in disableItems) {
				disableItem.SetActive (false);
			}

			scrollView.contentPivot = UIWidget.Pivot.Bottom;
			scrollView.ResetPosition ();

			foreach (GameObject disableItem in disableItems) {
				disableItem.SetActive (true);
			}

			scrollView.contentPivot = UIWidget.Pivot.Top;
		} else {
			scrollView.ResetPosition ();
		}
	}

	private void UpdateHeaderAndFooter()
	{
		// Example: a count of 23 gives last page 3, and 100 gives 10.
		int lastPage = GetPage(RankingCount);
		footer.UpdateView (currentPage, lastPage);
		header.UpdateView (genreState, categoryState);
	}

	private void SetDisableButtons()
	{
		header.DisableButtons ();
		footer.DisableButtons ();
	}

	private int GetPage(int index)
	{
		// Example: index 100 gives page 10 and index 101 gives page 11.
		return 1 + (index - 1) / PageItemCount;
	}

	private int GetFirstIndex(int page)
	{
		// Example: page 3 starts at rank 21.
		return 1 + ((page - 1) * PageItemCount);
	}

	private void OnGenreButton(RankingModel.Genre genre)
	{
		if (genreState == genre) {
			return;
		}

		genreState = genre;
		// Switching genre, like switching category, starts again at page 1.
		currentPage = 1;

		if (IsExistOwnersRanking ()) {
			UpdateView (false);
		} else {
			LoadOwnersRanking(
				onLoad:()=>{
					UpdateView (false);
				},
				onConflict:(msg)=>{
					UpdateView(false);
				}
			);
		}
	}

	private void OnCategoryButton(RankingModel.Category category)
	{
		if (categoryState == category) {
			return;
		}

		categoryState = category;
		currentPage = 1;

		if (IsExistOwnersRanking ()) {
			UpdateView (false);
		} else {
			LoadOwnersRanking(
				onLoad:()=>{
					UpdateView (false);
				},
				onConflict:(msg)=>{
					UpdateView(false);
				}
			);
		}
	}

	private void OnPagerButton (bool isNext)
	{
		if (isNext) {
			// No clamp is needed here because the footer enables next and back only inside 1 to
			// the last page.
			currentPage ++;
		} else {
			currentPage--;
		}

		UpdateView (false);
	}

	private void OnOwnersRankingButton()
	{
		if (IsExistOwnersRanking ()) {
			// An owner ranked past 100 would give page 11 or higher, so this is clamped to the
			// last page, where that owner's row is added.
			currentPage = Mathf.Clamp(GetPage(GetOwnersRankingIndex()),1,PageMax);
			UpdateView (true);
		} else {
			LoadOwnersRanking(
				onLoad:()=>{
					currentPage = Mathf.Clamp(GetPage(GetOwnersRankingIndex()),1,PageMax);
					UpdateView (true);
				},
				onConflict:(msg)=>{
					// If the owner's rank cannot be loaded, a message is shown and the buttons and
					// loading icon are restored without changing page.
					ConfirmWindow.GenerateOK(Localization.Get("RankingView.Confirm.Aggregating"),null);
					UpdateHeaderAndFooter();
                    Util.DeleteAllChildren(loadingIconPos.transform);
				}
			);
		}
	}
}
