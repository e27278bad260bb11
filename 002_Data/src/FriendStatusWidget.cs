/*
 * Fills a status panel for the neighbor user shown in game: rank, name, level, popularity,
 * relation and a bookmark toggle. The toggle value is the inverse of the bookmark state, so
 * checked means not bookmarked. cachedBookmark holds the bookmark state the widget expects, so
 * change events that repeat are ignored. Bookmark changes are sent to the server, and the local
 * flag, count and relation label change only when the request succeeds. Each public handler first
 * runs the onClicked callback given to Initialize.
 */
using System;
using UnityEngine;
using Model;
using UniRx;

public class FriendStatusWidget : MonoBehaviour
{
	[SerializeField]
	private RankIcon rankIcon;
	[SerializeField]
	private UILabel friendPopularityLabel;
	[SerializeField]
	private UniversitySummaryLabel friendUniversitySummary;
	[SerializeField]
	private UILabel friendLevelLabel;
	[SerializeField]
	private UILabel friendNameLabel;
	[SerializeField]
	private UILabel relationLabel;
	[SerializeField]
	private UIToggle bookmarkToggle;

	bool cachedBookmark;

	Action onClicked;

	/// <summary>初期化</summary>
	public void Initialize(Action onClicked)
	{
		this.onClicked = onClicked;
		// Precondition: the in-game user must be a NeighborUserModel, since the as cast yields
		// null otherwise and the next lines dereference it.
		NeighborUserModel user = IngameController.Instance.User as NeighborUserModel;

		rankIcon.Initialize (user.Rank);
		friendNameLabel.text = UserDecorator.FamilyName(user);
		friendLevelLabel.text = user.Level.ToString();
		UpdateRelationLabel(user);
		SetupBookmarkToggle(user);
		friendPopularityLabel.text = user.popularity.PopularityValue.ToString();
		friendUniversitySummary.Initialize(user, onClicked);
	}

	/// <summary>ブックマークトグル表示設定</summary>
	private void SetupBookmarkToggle(NeighborUserModel neighborUser)
	{
		// Watchers get no bookmark toggle at all.
		if (SceneContext.IsWatcher) {
			bookmarkToggle.gameObject.SetActive(false);
			return;
		}

		// The bookmark limit depends on the local user's rank category, not on the neighbor's.
		int maxBookmark = FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY[Game.User.Rank.Category];

		// The handler is detached while the value is set in code, so that assignment cannot send a
		// bookmark request; it is attached again at the end.
		EventDelegate.Remove(bookmarkToggle.onChange, OnBookmarkButtonClicked);

		bookmarkToggle.value = !neighborUser.IsBookmark;                 // ブックマーク状態に応じて

		// At the limit and not yet bookmarked, the toggle component is disabled while its UIButton
		// is enabled.
		if (neighborUser.BookmarkCount >= maxBookmark && !neighborUser.IsBookmark) {
			// トグルのクリックを無効に
			bookmarkToggle.gameObject.GetComponent<UIButton>().enabled = true;
			bookmarkToggle.enabled = false;
		} else {
			// Leaves cachedBookmark equal to IsBookmark, which is the inverse of the toggle value
			// just set.
			cachedBookmark = !bookmarkToggle.value;
		}
		EventDelegate.Add(bookmarkToggle.onChange, OnBookmarkButtonClicked);
	}

	private void UpdateRelationLabel(NeighborUserModel neighborUser)
	{
		if (neighborUser.IsRealFriend) {
			relationLabel.text = Localization.Get("IngamePanel.FriendStatusWidget.Relation.RealFriend");
		} else if (neighborUser.IsGameFriend) {
			relationLabel.text = Localization.Get("IngamePanel.FriendStatusWidget.Relation.GameFriend");
		} else if (neighborUser.IsRelation) {
			relationLabel.text = Localization.Get("IngamePanel.FriendStatusWidget.Relation.Relation");
		} else if (neighborUser.IsBookmark) {
			relationLabel.text = Localization.Get("IngamePanel.FriendStatusWidget.Relation.Bookmark");
		} else {
			relationLabel.text = Localization.Get("IngamePanel.FriendStatusWidget.Relation.Other");
		}
	}

	public void OnOtherFamilyTreeButtonClicked() {
		if (onClicked != null) {
			onClicked();
		}

		if (!SceneContext.IsHome) {
			SceneController.Current.MoveScene("FamilyTree");
		}
	}

	public void OnBookmarkButtonClicked()
	{
		// Example: bookmarked gives value false and cached true; a click makes value true, which
		// passes, and cached becomes false; a repeated event with value true now differs from the
		// cache and is ignored.
		if (bookmarkToggle.value != cachedBookmark) {											//連打対策
			return;
		}

		cachedBookmark = !bookmarkToggle.value;

		var collier = bookmarkToggle.GetComponent<BoxCollider>();
		// The collider stays off until the server replies, or until the end of this method if no
		// request was sent.
		collier.enabled = false;

		NeighborUserModel neighborUser = IngameController.Instance.User as NeighborUserModel;	// いるのは、フレンド詳細のみ

		bool enable = false;

		if (bookmarkToggle.value) {																// チェックら消す
			if (neighborUser.IsBookmark) {
				SoundManager.Instance.PlaySound("se_common_decide2", 0);
				enable = true;
				neighborUser.RemoveBookmark().Done(_ => {
					// トグルのクリックを有効に
					collier.enabled = true;
					neighborUser.IsBookmark = false;
					// The count changes only after success, so the limit check at 358 uses the
					// confirmed count.
					--neighborUser.BookmarkCount;
					UpdateRelationLabel(neighborUser);
				}).AddTo(this);
			}
		} else {
			// Adding is allowed only below the limit and only if the user is not already
			// bookmarked; otherwise nothing is sent.
			int maxBookmark = FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY[Game.User.Rank.Category];
			if (neighborUser.BookmarkCount < maxBookmark && !neighborUser.IsBookmark) {
				SoundManager.Instance.PlaySound("se_common_decide2", 0);
				enable = true;
				neighborUser.CreateBookmark().Done(friend => {
					// トグルのクリックを有効に
					collier.enabled = true;
					neighborUser.IsBookmark = true;
					++neighborUser.BookmarkCount;
					UpdateRelationLabel(neighborUser);
				}).AddTo(this);
			}
		}

		if (!enable) {
			collier.enabled = true;
		}
	}

	public void OnBookmarkButtonMaxErrClick()
	{
		if (onClicked != null) {
			onClicked();
		}

		ConfirmWindow.GenerateOK(Localization.Get("IngamePanel.FriendStatusWidget.Bookmark.Empty"));
		SoundManager.Instance.PlaySound("se_common_open", 0);
	}

	/// <summary>人気度クリックで表示</summary>
	public void OnPopularityUIClicked()
	{
		if (onClicked != null) {
			onClicked();
		}

		var neighbor = IngameController.Instance.User as NeighborUserModel;
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<PopularityWindow>();
		window.Initialize(neighbor);
	}
}
