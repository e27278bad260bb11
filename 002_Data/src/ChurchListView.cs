/*
 * Shows the church search screen for one avatar: its panel and name, the current search criteria,
 * and a grid of candidate rows from the search API. Initialize loads suggestions, and the search
 * window or the clarified toggle run other searches. Each request goes through StartReload, then
 * EndReload, then the coroutine that rebuilds the rows. Row callbacks lead to a marriage
 * confirmation, a detail view pushed on the navigation stack, or an exchanged avatar list. A
 * successful arranged proposal sets proposalFinished, reports through changePending and navigates
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using UniLinq;
using UniRx;
using UnityEngine;


public class ChurchListView : BaseUI
{
	[SerializeField]
	private UIGrid contentsGrid;

	[SerializeField]
	private Prefab avatarPanelPrefab;

	[SerializeField]
	private Transform avatarPanelRoot;

	[SerializeField]
	private UIAvatarNameView nameView;

	[SerializeField]
	private UILabel ageLabel;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private UILabel skill1Label;

	[SerializeField]
	private UILabel skill2Label;

	[SerializeField]
	private UILabel skill3Label;

	[SerializeField]
	private GameObject marriageActivityCheckIcon;

	[SerializeField]
	private GameObject avatarClarifyCheckIcon;

	[SerializeField]
	private GameObject loadingIcon;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private Prefab searchResultPrefab;

	[SerializeField]
	private GameObject searchNotFound;

	[SerializeField]
	private UIButton searchButton;

	[SerializeField]
	private UIButton clarifiedButton;

	[SerializeField]
	private Prefab pagerPrefab;

	/// <summary>
	/// Set once a proposal is created; from then on OnAppear navigates back whenever this view
	/// shows again.
	/// </summary>
	private bool proposalFinished;

	private AvatarModel avatarModel;

	/// <summary>
	/// The current results, replaced wholesale by EndReload; each row holds a reference to this
	/// list and an index into it.
	/// </summary>
	private List<AvatarSearchModel> avatarModels = new List<AvatarSearchModel>();
    
	/// <summary>
	/// Criteria shown in the header labels and sent by AvatarSearch; replaced by UpdateParameter.
	/// </summary>
	private ChurchSearchParameter searchParameter = new ChurchSearchParameter();

	/// <summary>
	/// 1-based page for the clarified singles request; reset to 1 when the result has a single
	/// page.
	/// </summary>
	private int currentClarifiedPage = 1;

	/// <summary>
	/// Non-null while a detail view opened from here is on the stack; OnAppear clears it, and the
	/// refusal path uses it to decide whether to go back.
	/// </summary>
	private AvatarWidgetView detailView;

	/// <summary>
	/// Called with this avatar and the new proposal when the success window closes, just before
	/// navigating back.
	/// </summary>
	public Action<AvatarModel, ProposalModel> changePending;

	public override void Open(bool animation)
	{
		base.Open(animation);
		// Starts with an empty grid so rows from an earlier visit do not show before new results
		// arrive.
		contentsGrid.transform.DeleteAllChildren();
	}

	public void Initialize(AvatarModel model)
	{
		searchNotFound.SetActive(false);
		avatarModel = model;
		AvatarPanel avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
		avatarPanel.LoadingIconType = LoadingIcon.Type.Gray;
		avatarPanel.SetScale(1.4f);
		avatarPanel.Initialize(avatarModel, Game.User.Proposals.Received);
		nameView.Initialize(avatarModel);
		// The first criteria come from the avatar's gender and the user's rank category, with
		// marriage activity on; the header labels are then filled from them.
		searchParameter.gender = (AvatarModel.Gender)(avatarModel.IsMale ? 1 : 0);
		searchParameter.rankCategory = IngameController.Instance.User.Rank.Category;
		searchParameter.marriageActivity = true;
		UpdateParameter(searchParameter);
		// Suggestions replace the list through EndReload; AddTo ties the request to this
		// component's lifetime.
		StartReload();
        Api.AvatarSearchApi.Suggest(avatarModel, searchParameter.gender)
			.Done(EndReload)
			.AddTo(this);
	}

	public void OnBackButton()
	{
		Back();
	}

	protected override void OnAppear()
	{
		base.OnAppear();
		detailView = null;
		// After a proposal, reappearing on the stack leaves this screen at once.
		if (proposalFinished)
		{
			Back();
		}
	}

	private void Back()
	{
		if (navigation != null)
		{
			navigation.Back();
		}
	}

	private void Lock()
	{
		SearchButtonLock();
		ClarifiedButtonLock();
	}

	private void Unlock()
	{
		SearchButtonUnLock();
		ClarifiedButtonUnLock();
	}

	private void ClarifiedButtonLock()
	{
		clarifiedButton.isEnabled = false;
	}

	private void ClarifiedButtonUnLock()
	{
		if (!(clarifiedButton == null))
		{
			clarifiedButton.isEnabled = true;
		}
	}

	private void SearchButtonLock()
	{
		searchButton.isEnabled = false;
	}

	private void SearchButtonUnLock()
	{
		if (!(searchButton == null))
		{
			searchButton.isEnabled = true;
		}
	}

	public void OnSearchButton()
	{
		ChurchSearchWindow churchSearchWindow = UIManager.Instance.PresentUI<ChurchSearchWindow>();
		churchSearchWindow.View.Initialize(searchParameter);
		// The window edits its own copy; only when a search starts does that copy become
		// searchParameter, refresh the labels and run a new search.
		churchSearchWindow.View.onStartSearch = delegate(ChurchSearchParameter parameter)
		{
			UpdateParameter(parameter);
			AvatarSearch();
		};
	}

	private void StartReload()
	{
		// Clears old results and locks both buttons until EndReload; the loading icon stays until
		// _UpdateView finishes.
		avatarModels.Clear();
		searchNotFound.SetActive(false);
		contentsGrid.transform.DeleteAllChildren();
		LoadingIcon.InstantiateTo(loadingIcon, false);
		Lock();
	}

	private void EndReload(List<AvatarSearchModel> avatars)
	{
		// The list from the API replaces avatarModels rather than being copied into it.
		avatarModels = avatars;
		Unlock();
		UpdateView();
	}

	private void UpdateView()
	{
		StartCoroutine(_UpdateView());
	}

	private IEnumerator _UpdateView()
	{
		contentsGrid.transform.DeleteAllChildren();
		List<ChurchSearchResult> results = new List<ChurchSearchResult>();
		if (avatarModels.Count > 0)
		{
			int count = 0;
			while (count < avatarModels.Count)
			{
				ChurchSearchResult result = contentsGrid.gameObject.InstantiateTo<ChurchSearchResult>(searchResultPrefab);
				// Each row gets a zero-padded index prefix, so index 7 gives "0007_" followed by
				// the prefab name.
				result.name = count.ToString("D4") + "_" + result.gameObject.name;
				result.Initialize(avatarModels, count);
				result.onArrangedMarriage = delegate(AvatarSearchModel avatar)
				{
					ConfirmArrangedMarriage(avatar);
				};
				result.onDetailButton = OnDetailButton;
				result.onExchangedAvatarButton = OnExchangedAvatarListButton;
				results.Add(result);
				count++;
			}
		}
		else
		{
			// An empty result shows the not-found message and builds no rows.
			searchNotFound.SetActive(true);
		}
		contentsGrid.repositionNow = true;
		// Waits one frame after asking the grid to reposition, so the scroll reset and loading
		// icon removal come after the rows have been laid out.
		yield return null;
		SetLockButtons(results);
		scrollView.ResetPosition();
		loadingIcon.transform.DeleteAllChildren();
	}

	private void SetLockButtons(List<ChurchSearchResult> searchResultList)
	{
		// Rebuilds the inherited lockButtons list from the two header buttons plus three per row,
		// so five rows give 17 buttons.
		lockButtons.Clear();
		lockButtons.Add(searchButton);
		lockButtons.Add(clarifiedButton);
		foreach (ChurchSearchResult searchResult in searchResultList)
		{
			lockButtons.Add(searchResult.ArrangedMarriageButton);
			lockButtons.Add(searchResult.DetailButton);
			lockButtons.Add(searchResult.ExchangedAvatarButton);
		}
	}

	private void UpdateParameter(ChurchSearchParameter parameter)
	{
		ageLabel.text = parameter.AgeText;
		rankLabel.text = parameter.RankCategoryText;
		skill1Label.text = parameter.Skill1Text;
		skill2Label.text = parameter.Skill2Text;
		skill3Label.text = parameter.Skill3Text;
		marriageActivityCheckIcon.SetActive(parameter.marriageActivity);
		// Keeps the given object itself, not a copy, so later edits to it are shared.
		searchParameter = parameter;
	}

	private void ConfirmArrangedMarriage(AvatarSearchModel target, bool detailButtonActive = true)
	{
		// Candidates who cannot marry get an age message instead: the under-age text when too
		// young for a family, otherwise the over-age text.
		if (target.CanMarry)
		{
			ProposeApproachWindow window = UIManager.Instance.PresentUI<ProposeApproachWindow>("ChurchProposeWindow");
			window.Initialize(avatarModel, target);
			window.SetArrangeView();
			// OK continues to the affinity check and proposal; detail reopens the detail view at
			// this candidate's position, found by id in the current list.
			window.onOK = delegate
			{
				DoArrangedMarriage(target);
			};
			window.onDetail = delegate
			{
					int idx = avatarModels.FindIndex((AvatarSearchModel m) => m.id == target.id);
					OnDetailButton(avatarModels, idx);
			};
			// Hidden when the confirmation comes from the detail view itself.
			window.DetailButtonSetActive(detailButtonActive);
		}
		else
		{
			string message;
			if (target.IsTooYoungToHaveFamily)
			{
				message = Localization.Get("ConfirmArrangedMarriage.UnderAge.Message");
			}
			else
			{
				message = Localization.Get("ConfirmArrangedMarriage.OverAge.Message");
			}
			ConfirmWindow.GenerateOK(message);
		}
	}

	private void DoArrangedMarriage(AvatarSearchModel target)
	{
		// When the player's own avatar cannot marry, a message is shown and the whole navigation
		// root closes once the message disappears.
		if (!avatarModel.CanMarry)
		{
			string test = Localization.Format("ChurchListView.CanNotMarry", avatarModel.name);
			ConfirmWindow confirmWindow = ConfirmWindow.GenerateOK(test);
			confirmWindow.OnDisappeared = delegate
			{
				navigation.BaseUI.Close();
			};
			return;
		}
		MstRank selfRank = Game.User.Rank;
		MstRank targetRank = target.UserProfile.MstRank;
		
		// A negative affinity for the two avatars and their ranks means refusal; zero or more
		// sends the proposal.
		if ((ProposalModel.AffinityPoint(avatarModel, target, selfRank, targetRank) >= 0))
		{
			// Input stays locked until the request succeeds or the conflict comment window closes.
			UIManager.Instance.Lock();
			ProposalModel.Create(avatarModel.id.Value, target.id.Value, ProposalModel.Approach.Arranged)
				.Done(delegate(ProposalModel proposal)
				{
				    IngameController.Instance.Achieve(MstAchievement.Categories.ArrangeMarriage);
					UIManager.Instance.Unlock();
					// Marks the screen for leaving; see OnAppear.
					proposalFinished = true;
					NoticeSuccess(proposal);
				})
				.Conflict(delegate(string err)
				{
					// The conflict text is split into an avatar line and a window line, which are
					// both read by key.
					Dictionary<string, string> comments = ProposalModel.ErrorMassageSplit(err);
					AvatarCommentWindow avatarCommentWindow = UIManager.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
				    avatarCommentWindow.Initialize(avatarModel, comments["AvatarComment"], comments["WindowComment"], AnimationRequest.Avatar.Hate());
					avatarCommentWindow.onClose = delegate
					{
						UIManager.Instance.Unlock();
					};
				});
		}
		else
		{
			string avatarComment = Localization.Get("ChurchListView.RefusedComment");
			string windowComment = Localization.Get("ChurchListView.RefusedDescription");
			AvatarCommentWindow avatarCommentWindow2 = UIManager.Instance.PresentUI<AvatarCommentWindow>("ChurchAvatarRejectWindow");
		    avatarCommentWindow2.Initialize(avatarModel, avatarComment, windowComment, AnimationRequest.Avatar.Hate());
			avatarCommentWindow2.onClose = delegate
			{
				// A refusing candidate is dropped from the list, any open detail view is popped,
				// and the rows are rebuilt.
				avatarModels.Remove(target);
				if (detailView != null)
				{
					Back();
				}
				UpdateView();
				TutorialManager.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRebel);
			};
		}
	}

	private void NoticeSuccess(ProposalModel proposal)
	{
		ProposeRequestSuccessWindow proposeRequestSuccessWindow = UIManager.Instance.PresentUI<ProposeRequestSuccessWindow>("ChurchRequestSuccessWindow");
		proposeRequestSuccessWindow.Initialize(avatarModel, proposal.toAvatar);
		// On close, the owner is told of the proposal first, then navigation goes back.
		proposeRequestSuccessWindow.onClose = delegate
		{
			if (changePending != null)
			{
				changePending(avatarModel, proposal);
			}
			Back();
		};
	}

	private void OnDetailButton(List<AvatarSearchModel> targets, int selectNum)
	{
		detailView = UIManager.Instance.GenerateUI<AvatarWidgetView>("AvatarWidgetView");
		// The detail view receives the results as AvatarModel; its action maps the chosen avatar
		// back to its search model by reference and confirms without the detail button.
		detailView.InitializeForChurchTarget(targets.Select<AvatarSearchModel, AvatarModel>((AvatarSearchModel t) => t).ToList(), selectNum, Localization.Get("AvatarDetailView.Operation.Arrange"), delegate(AvatarModel avatar)
		{
			ConfirmArrangedMarriage(targets.Find((AvatarSearchModel t) => t == avatar), false);
		});
		// Added under the navigation root and pushed, so Back in this class pops it.
		navigation.BaseUI.AddChild(detailView);
		navigation.PushUI(detailView);
	}

	public void OnClarifiedButton()
	{
		// The check icon's state is the mode: on loads clarified singles, off reruns the regular
		// search with the stored criteria.
		avatarClarifyCheckIcon.SetActive(!avatarClarifyCheckIcon.activeSelf);
		if (avatarClarifyCheckIcon.activeSelf)
		{
			AvatarClarifiedSingles();
		}
		else
		{
			AvatarSearch();
		}
	}

	private void AvatarClarifiedSingles()
	{
		StartReload();
		Api.AvatarSearchApi.ClarifiedSingles(currentClarifiedPage, avatarModel)
			.Done(delegate(AvatarSearchPagerModel pager)
		{
			EndReload(pager.Entries);
			// A pager row is appended below the results only when there are at least two pages.
			if (pager.TotalPages > 1)
			{
				SetupPager(pager);
			}
			else
			{
				currentClarifiedPage = 1;
			}
			// Search stays disabled while the clarified list is shown, even though EndReload has
			// just unlocked it.
			SearchButtonLock();
		}).AddTo(this);
	}

	private void AvatarSearch()
	{
		StartReload();
		// Every criterion is sent as stored, including the 0,0 age pair that the None choice sets.
		Api.AvatarSearchApi.Search(searchParameter.ageMin, searchParameter.ageMax, searchParameter.gender, searchParameter.rankCategory, searchParameter.skill1Type, searchParameter.skill1Level, searchParameter.skill2Type, searchParameter.skill2Level, searchParameter.skill3Type, searchParameter.skill3Level, searchParameter.marriageActivity)
			.Done(EndReload)
			.AddTo(this);
	}

	private void SetupPager(AvatarSearchPagerModel pager)
	{
		PagerItem pagerItem = contentsGrid.gameObject.InstantiateTo<PagerItem>(pagerPrefab);
		pagerItem.Initialize(currentClarifiedPage, pager.TotalPages);
		Action<int> action = delegate(int page)
		{
			currentClarifiedPage = page;
			AvatarClarifiedSingles();
		};
		// Both directions share one handler, which stores the requested page and reloads it.
		pagerItem.onNextPage = action;
		pagerItem.onPrevPage = action;
		contentsGrid.repositionNow = true;
	}

	private void OnExchangedAvatarListButton(FriendModel friendModel)
	{
		// Pushed the same way as the detail view, then initialized with the row's friend.
		ExchangedAvatarListView page = UIManager.Instance.GenerateUI<ExchangedAvatarListView>();
		navigation.BaseUI.AddChild(page);
		navigation.PushUI(page);
		page.Initialize(friendModel);
	}
}
