/*
 * Pages through the user's bookmarked kiosks with two KioskProductsView instances that swap roles.
 * The shown view slides out while the other is reinitialized for the next bookmark and slides in.
 * Initialize creates both views hidden and fetches the bookmarks, then CreateKioskView shows the
 * first one. bookmarkCount is the index of the shown bookmark; it wraps at both ends and is also
 * used when visiting that neighbor. While a view is disappearing, the arrow buttons and the UI are
 * locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class KioskSlideView : BaseUI {
    [SerializeField] private AvatarIconView iconView; // 店主のアイコン
    [SerializeField] private UIButton leftButton;
    [SerializeField] private UIButton rightButton;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private Transform kioskViewParent;//スライド先の親

    private FacilityModel kioskFacility; // 売店のFacilityModel
    /// <summary>
    /// Roles swap on every slide, so showView and hideView each refer to either instance over time.
    /// </summary>
    private KioskProductsView showView; // 表示されているview
    private KioskProductsView hideView; // 非表示になる予定のview
    private List<FriendModel> bookmarks; // ブックマークの情報
    /// <summary>
    /// Starts at 0, matching the first bookmark shown by CreateKioskView.
    /// </summary>
    private int bookmarkCount; // 今の出力中のインデックス

    public void Initialize(FacilityModel kioskFacility)
    {
        this.kioskFacility = kioskFacility;
        showView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskProductsView>();
        showView.transform.SetParent(kioskViewParent);
        showView.gameObject.SetActive(false);

        hideView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskProductsView>();
        hideView.transform.SetParent(kioskViewParent);
        hideView.gameObject.SetActive(false);
        titleLabel.gameObject.SetActive(false);


        // ブックマークの取得
        FriendModel.Bookmarks().Done(models =>
        {
            bookmarks = new List<FriendModel>(models);

            CreateKioskView();
        });
    }


    // ボタンの処理を含めるためこちらで記述
    private void CreateKioskView()
    {
        // Shows the first bookmark and its title; bookmarkCount is still 0, so paging starts from
        // this entry.
        SetTitle(bookmarks[0].User);

        showView.Open(false); // 開く
        showView.Initialize(kioskFacility, bookmarks[0].User.Id, true); // kioskview初期化

        StartCoroutine(GenerateAvatarIcon());

        // ブックマークが一つ以下ならボタンは出さない
        if (bookmarks.Count <= 1)
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
        }

        // Both views get the same handlers because either can be the one sliding out after a swap.
        // The buttons are disabled and the UI is locked on disappearing, then restored when the
        // slide-out ends.
        Action OnDisAppearFinish = () =>
        {
            leftButton.isEnabled = true;
            rightButton.isEnabled = true;
            UnlockUI();

        };
        Action OnDisAppearing = () =>
        {
            leftButton.isEnabled = false;
            rightButton.isEnabled = false;
            LockUI();
        };
        // アニメーション中はボタンを押せないようにする
        showView.OnDisappearing += OnDisAppearing;
        showView.OnDisappeared += OnDisAppearFinish;
        hideView.OnDisappearing += OnDisAppearing;
        hideView.OnDisappeared += OnDisAppearFinish;
    }

    private IEnumerator GenerateAvatarIcon()
    {
        while (!showView.isLoaded)
        {
            yield return null;
        }
        if (showView.neighberKioskProductModel.ownerAvatar != null)
        {
            iconView.Model = showView.neighberKioskProductModel.ownerAvatar;
        }
        else
        {
            iconView.Model = DummyAvatarModelFactory.Minister();
        }
    }

    #region SlideKiosk


    public void SlideLeft()
    {
        SlideView(true);
    }

    public void SlideRight()
    {
        SlideView(false);
    }

    /// <summary>
    /// The view being left closes first, in the direction given, then the roles swap and the view
    /// now in front is loaded with the next bookmark and opened with the reversed flag. SlideLeft
    /// passes true. Taps are ignored while either view is animating.
    /// </summary>
    private void SlideView(bool isRight)
    {
        if (!CheckSwapView()) { return; }

        // 今表示してるBasketViewをスライドしながら消していく
        showView.Close(true, isRight);
        // hideViewとshowViewをスワップ
        SwapView();

        FriendUserModel user = GetNextUser(isRight);

        // スワップして隠されたviewをフェードインに合わせて初期化
        showView.gameObject.SetActive(true);
        showView.Initialize(kioskFacility, user.Id, true);
        StartCoroutine(GenerateAvatarIcon());
        SetTitle(user);

        // つぎのviewを出す
        showView.Open(true, !isRight);
    }

    /// <summary>
    /// Moves the index and wraps it. With 3 bookmarks at index 0, isRight gives -1, which wraps to
    /// 2; from index 2 the other direction gives 3, which wraps to 0.
    /// </summary>
    private FriendUserModel GetNextUser(bool isRight)
    {
        if (isRight)
        {
            bookmarkCount--;

            // 0未満なら最後に戻る。
            if (0 > bookmarkCount)
            {
                bookmarkCount = bookmarks.Count - 1;
            }
        }
        else
        {
            bookmarkCount++;

            // 0~countから出ないように
            if (bookmarkCount >= bookmarks.Count)
            {
                bookmarkCount = 0;
            }
        }

        return bookmarks[bookmarkCount].User;
    }

    private void SwapView()
    {
        KioskProductsView tempView = hideView;
        hideView = showView;
        showView = tempView;
    }

    /// <summary>
    /// A swap is allowed only once both views exist and neither is mid-animation.
    /// </summary>
    private bool CheckSwapView()
    {
        if (showView == null || hideView == null) { return false; }
        if (showView.IsAnimating) { return false; }
        if (hideView.IsAnimating) { return false; }
        return true;
    }
 
    /// <summary>
    /// The title is the owner's family name followed by the localized kiosk title.
    /// </summary>
    private void SetTitle(FriendUserModel user)
    {
        string strBookmark = UserDecorator.FamilyName(user);
        string strTitle = Localization.Get("Kiosk.Title");
        titleLabel.gameObject.SetActive(true);
        titleLabel.text = string.Format("{0}{1}", strBookmark, strTitle);
    }
    #endregion

    /// <summary>
    /// Ignored while this view animates. When the avatar capacity is over and a marriage is
    /// possible, a butler message appears first and the avatar menu opens from its callback;
    /// otherwise the menu opens directly.
    /// </summary>
    public void VisitNeighbor()
    {
        if (IsAnimating) { return; }

        if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver && SingletonBehaviour<AvatarManager>.Instance.IsPossibleMarriage)
        {
            ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"),
                                        OpenAvatarMenu);
        }
        else
        {
            OpenAvatarMenu();
        }
    }

    private void OpenAvatarMenu()
    {
        // After an avatar is chosen, one VisitNeighbor achievement is counted and the visit goes
        // to the bookmark at the current index.
        SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory(avatar =>
        {
            IngameController.Instance.Achieve(Model.MstAchievement.Categories.VisitNeighbor, 1);
            IngameController.Instance.VisitFriend(avatar, bookmarks[bookmarkCount].User.Id);
        });
    }

    public void CloseBookmerkKiosk()
    {
        // Ignored while animating; otherwise this UI is popped from the navigation stack with
        // animation.
        if (IsAnimating) { return; }
        navigation.PopUI(true);
    }
}
