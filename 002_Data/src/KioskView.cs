/*
 * Builds the kiosk screen for a facility. The title is the user's family name followed by a
 * localized kiosk suffix, and a products view is embedded as a child. In the home scene, bookmark
 * and history buttons are shown, and bookmarks are fetched asynchronously into a list that
 * OpenBookmarkKiosk checks before pushing a slide view onto the navigation stack. The slide and
 * history views are each pushed only while their field is null. Open is refused while the slide
 * view exists or an animation is running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KioskView : BaseUI
{
    [SerializeField] UILabel titleLabel;
    [SerializeField] UIButton bookmarkKioskButton;
    [SerializeField] UIButton historyButton;
    [SerializeField] Transform kioskViewParent;
    FacilityModel kioskFacility;
    KioskSlideView kioskSlideView = null;
    List<FriendModel> bookmarks;
    KioskProductsView kioskView = null;
    KioskHistoryView historyView = null;
    public void Initialize(FacilityModel kioskFacility)
    {
        this.kioskFacility = kioskFacility;
        var user = IngameController.Instance.User;
        var userName = UserDecorator.FamilyName(user);
        var kioskTitle = Localization.Get("Kiosk.Title");
        titleLabel.text = $"{userName}{kioskTitle}";
        // Both buttons start hidden; only the home-scene branch below shows them.
        bookmarkKioskButton.gameObject.SetActive(false);
        historyButton.gameObject.SetActive(false);
        kioskView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskProductsView>();
        AddChild(kioskView, true);
        // The view is opened without animation before Initialize, and OnDisappeared reopens it
        // without animation whenever it disappears.
        kioskView.Open(false);
        kioskView.Initialize(kioskFacility, IngameController.Instance.User.Id, false);
        kioskView.OnDisappeared += () => { kioskView.Open(false); };
        // ホーム画面の家ならブックマークの参照できる
        if (SceneContext.IsHome)
        {
            bookmarkKioskButton.gameObject.SetActive(true);
            historyButton.gameObject.SetActive(true);
            // The button stays disabled until the bookmark request resolves, so the list is filled
            // before it can be read; a null result becomes an empty list.
            bookmarkKioskButton.enabled = false;
            FriendModel.Bookmarks().Done(models =>
                                         {
                                             if (models != null)
                                             {
                                                 bookmarks = new List<FriendModel>(models);
                                             }
                                             else
                                             {
                                                 bookmarks = new List<FriendModel>();
                                             }
                                             bookmarkKioskButton.enabled = true;
                                         });
        }
    }
    // ブックマーク一覧のオープン
    public void OpenBookmarkKiosk()
    {
        // キオスク画面が複数生成されないようにする
        if (kioskSlideView != null || isAnimating)
        {
            return;
        }
        // An empty bookmark list shows a butler message instead of a slide view.
        if (bookmarks.Count == 0)
        {
            ButlerMessagePopup.Generate(
                Localization.Get("Kiosk.ButlerMessagePopup.NoBookmark"),
                null,
                Localization.Get("Kiosk.ButlerMessagePopup.BookmarkComment"));
            return;
        }
        // ブックマークのキオスクスライド画面
        kioskSlideView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskSlideView>();
        // The slide view is parented to the navigation's base UI rather than to this view, then
        // pushed onto the stack.
        navigation.BaseUI.AddChild(kioskSlideView, true);
        navigation.PushUI(kioskSlideView, true);
        kioskSlideView.Initialize(kioskFacility);
    }

    // キオスクヒストリー画面の生成
    public void OpneKioskHistory()
    {
        if (historyView != null || isAnimating)
        {
            return;
        }
        historyView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskHistoryView>();
        navigation.BaseUI.AddChild(historyView, true);
        navigation.PushUI(historyView, true);
        historyView.Initialize();
    }

    public override void Open(bool animation)
    {
        if (kioskSlideView != null || isAnimating)
        {
            return;
        }
        base.Open(animation);
    }

    public override void Resume(bool animation)
    {
        base.Resume(animation);
        // The embedded product view is reopened without animation each time this screen resumes.
        kioskView.Open(false);
    }
}
