/*
 * Shows a paged list of helper rankings in one of two modes, chosen by a pair of toggles. A toggle
 * change or a pager click stores the mode and page. SetupView then asks BusinessHelperModel for
 * that page, and GenerateContents rebuilds the grid from the reply. The rankingIds and
 * rankingNumbers lists persist across pages within a mode, so rank numbers are worked out against
 * every count seen so far. Switching mode clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusinessCollaboratorView : BaseUI
{
	[SerializeField] private UIToggle cooperatedToggle;
	[SerializeField] private UIToggle beenCooperatedToggle;
	[SerializeField] private GameObject loading;
	[SerializeField] private UILabel totalingLabel;
	[SerializeField] private PagerItem pager;
	[SerializeField] private UIButton prevButton;
	[SerializeField] private UIButton nextButton;
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UILabel pagerLabel;

	private enum Mode
	{
		MyHelper,
		FriendHelper
	}

	private Mode currentMode;
	private int currentPage = 1;
	private int maxPage = 1;
	/// <summary>
	/// Parallel lists that pair each player id seen in the current mode with that player's count at
	/// the same position.
	/// </summary>
	private List<int> rankingIds = new List<int>();
	private List<int> rankingNumbers = new List<int>();

	private void Start()
	{
		pager.onNextPage = this.OnNextButtonClick;
		pager.onPrevPage = this.OnPrevButtonClick;
	}

	private void LoadStart()
	{
		// Clearing any earlier spinner first means repeated loads never stack loading icons.
		LoadEnd();
		LockButtons();
		LoadingIcon.InstantiateTo(loading, false, LoadingIcon.Type.Default);
	}

	private void LoadEnd()
	{
		Util.DeleteAllChildren(loading.transform);
		UnlockButtons();
	}

	private void InstantiateItem(int number, int count, UserProfileModel player)
	{
		BusinessCollaboratorItem item = Util.InstantiateTo<BusinessCollaboratorItem>(grid.gameObject, itemPrefab);
		// The name is zero-padded to three digits; for example, number 12 gives item012.
		item.gameObject.name = string.Format("item{0:000}", number);
		if (!rankingIds.Contains(player.Id)) {
			rankingNumbers.Add(count);
			rankingIds.Add(player.Id);
		}
		// Rank is one plus the number of recorded counts strictly above this one, so ties share a
		// rank: counts 9, 7, 7, 4 give ranks 1, 2, 2, 4.
		var ranking = rankingNumbers.FindAll(num => num > count).Count + 1;
		item.Initialize(ranking, count, player);
		grid.repositionNow = true;
	}

	public void OnBeenCooperatedToggleValueChange()
	{
		if (beenCooperatedToggle.value) {
			currentMode = Mode.FriendHelper;
			currentPage = 1;
			rankingNumbers.Clear();
			rankingIds.Clear();
			SetupView();
		}
	}

	public void OnCooperatedToggleValueChange()
	{
		if (cooperatedToggle.value) {			
			currentMode = Mode.MyHelper;
			currentPage = 1;
			rankingNumbers.Clear();
			rankingIds.Clear();
			SetupView();
		}
	}

	public void OnPrevButtonClick(int page)
	{
		currentPage = Mathf.Max(1, page);
		SetupView();
	}

	public void OnNextButtonClick(int page)
	{
		currentPage = Mathf.Min(maxPage, page);
		SetupView();
	}

	private void SetupView()
	{
		LoadStart();
		if (currentMode == Mode.FriendHelper) {
			BusinessHelperModel.FriendHelper(currentPage, (BusinessHelperModel helper) => {
				GenerateContents(helper);
			}, null);
		} else {
			BusinessHelperModel.MyHelper(currentPage, (BusinessHelperModel helper) => {
				GenerateContents(helper);
			}, null);
		}
	}

	private void GenerateContents(BusinessHelperModel helper)
	{
		// The reply arrives asynchronously and may come after this view has been destroyed.
		if (AlreadyDestroyed()) {
			return;
		}
		if (helper.helpers.Count > 0) {
			HideTotalingLabel();
		} else {
			ShowTotalingLabel();
		}
		Util.DeleteAllChildren(grid.transform);
		SetupPager(helper.max, helper.current);
		int i = 1;
		foreach (var h in helper.helpers) {
			// This is a running number across pages of ten: the first entry of page 3 is 1 + 2 *
			// 10 = 21.
			InstantiateItem(i + (helper.current - 1) * 10, h.count, h.UserProfile);
			i++;
		}
		grid.Reposition();
		scrollView.ResetPosition();
		LoadEnd();
	}

	private void SetupPager(int maxPage, int currentPage)
	{
		// A zero or negative page count puts both fields and the pager at zero, which is the empty
		// state.
		if (maxPage <= 0) {
			this.maxPage = 0;
			this.currentPage = 0;
			pager.Initialize(0, 0);
		} else {
			this.maxPage = maxPage;
			this.currentPage = currentPage;
			pager.Initialize(currentPage, maxPage);
		}
	}

	private void HideTotalingLabel()
	{
		totalingLabel.gameObject.SetActive(false);
	}

	private void ShowTotalingLabel()
	{
		totalingLabel.gameObject.SetActive(true);
		if (currentMode == Mode.FriendHelper) {			
			totalingLabel.text = Localization.Get("BusinessCollaboratorView.FriendHelpers.Empty.Message");
		} else {
			totalingLabel.text = Localization.Get("BusinessCollaboratorView.MyHelpers.Empty.Message");
		}
	}
}
