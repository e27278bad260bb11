/*
 * Paged list of friend parades in one of two modes: parades the user can join (New) or parades
 * already joined (Edit). Each Initialize method sets the texts, the pager and the mode before it
 * loads page 1, and LoadModels picks the request by mode. OnLoad stores the page and UpdateView
 * builds the rows. Tapping a row pushes an assign screen with a controller; when this view
 * resumes, a conflict reported by that controller reloads the current page, and otherwise the
 * existing rows are redrawn from their models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class ParadeParticipationView : NavigationUI
{
	[SerializeField]
	private GameObject loadingIconPos;
	[SerializeField]
	private UILabel nothingLabel;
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
	/// Set by InitializeForNew or InitializeForEdit; LoadModels switches on it, so it must be set
	/// before the first load.
	/// </summary>
	private IndexType indexType;
	private ParadeParticipationSummaryPagerModel pagerModel;
	private List<ParadeParticipationItem> items = new List<ParadeParticipationItem> ();
	/// <summary>
	/// Kept in a field so OnLoad, which runs later, can remove the icon that LoadModels created.
	/// </summary>
	private LoadingIcon loadingIcon;
	/// <summary>
	/// Controller of the last assign screen pushed from here; Resume reads its conflict flag.
	/// </summary>
	private FriendParadeAssignViewController assivnViewController;

	public void InitializeForNew ()
	{
		var titleNavBar = NavigationBar as UITitleNavigationBar;
		titleNavBar.SetTitle (Localization.Get ("ParadeParticipationView.New.Navigation"));
		nothingLabel.text = Localization.Get ("ParadeParticipationView.New.None");

		SetupPager ();
		indexType = IndexType.New;
		LoadModels (1);
	}

	public void InitializeForEdit ()
	{
		var titleNavBar = NavigationBar as UITitleNavigationBar;
		titleNavBar.SetTitle (Localization.Get ("ParadeParticipationView.Edit.Navigation"));
		nothingLabel.text = Localization.Get ("ParadeParticipationView.Edit.None");

		SetupPager ();
		indexType = IndexType.Edit;
		LoadModels (1);
	}

	private void SetupPager ()
	{
		pagerItem.Initialize (0, 0);
		// Page numbers from the pager go to LoadModels as they are given.
		pagerItem.onPrevPage = (int page) => {
			LoadModels (page);
		};
		pagerItem.onNextPage = (int page) => {
			LoadModels (page);
		};
	}

	private void LoadModels (int page)
	{
		nothingLabel.gameObject.SetActive (false);
		contents.SetActive (false);
		pagerItem.SetButtonEnable (false);
		loadingIcon = LoadingIcon.InstantiateTo (loadingIconPos, false, LoadingIcon.Type.Default);
		switch (indexType) {
		case IndexType.New:
			FriendParadeModel.Participables (page).Done (OnLoad).AddTo (this);
			break;
		case IndexType.Edit:
			FriendParadeModel.Participations (page).Done (OnLoad).AddTo (this);
			break;
		}
	}

	private void OnLoad (ParadeParticipationSummaryPagerModel pager)
	{
		loadingIcon.Destroy ();
		pagerItem.SetButtonEnable (true);
		pagerModel = pager;
		UpdateView ();
	}

	private void UpdateView ()
	{
		// An empty page shows only the mode's empty text, which the Initialize method set.
		if (pagerModel.Entries.Count <= 0) {
			nothingLabel.gameObject.SetActive (true);
			return;
		}

		items.Clear ();
		grid.transform.DeleteAllChildren ();
		contents.SetActive (true);

		foreach (var participation in pagerModel.Entries) {
			var item = itemPrefab.InstantiateTo<ParadeParticipationItem> (grid.transform);
			item.Initialize (participation, OnParticipateButtonClicked);
			items.Add (item);
		}
		grid.Reposition ();
		scrollView.ResetPosition ();

		pagerItem.Initialize (pagerModel.CurrentPage, pagerModel.TotalPages);
	}

	private void OnParticipateButtonClicked (ParadeParticipationSummaryModel participation)
	{
		var assignView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParadeAssignView> ();
		// The assign view is parented under the navigation base and pushed; the controller created
		// next holds the participation being edited.
		navigation.BaseUI.AddChild (assignView, true);
		navigation.PushUI (assignView, true);
		assivnViewController = new FriendParadeAssignViewController (assignView, participation);
	}

	public override void Resume (bool animation)
	{
		base.Resume (animation);
		// A conflict reloads the current page of pagerModel; otherwise each row rereads its own
		// participation model, which the assign screen may have changed.
		if (assivnViewController != null && assivnViewController.IsConflicted) {
			LoadModels (pagerModel.CurrentPage);
		}
		else {
			foreach (var item in items) {
				item.UpdateView ();
			}
		}
	}

	public void OnParticipatingAvatarListButtonClicked ()
	{
		var listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParadeParticipatingAvatarListView> ();
		navigation.BaseUI.AddChild (listView, true);
		navigation.PushUI (listView, true);
		// Initialize runs after the push and builds from the user's current participations.
		listView.Initialize ();
	}

	private enum IndexType
	{
		New,
		Edit
	}
}
