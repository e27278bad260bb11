/*
 * Builds the lucky bag sale screen: a title with the sale period, a banner, one purchasable item
 * per bag, and a recommended pair of outfits. Initialize must run first because it fills items,
 * which the coroutine started in Start reads every frame. That coroutine waits while any bag image
 * is still loading, then shows a sampled coordinate and waits avatarViewRefreshSecond before
 * sampling again, for as long as it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LuckyBagView : BaseUI
{
    // ラッキーバッグ表示周り
    [SerializeField] Prefab luckyBagItem;
    [SerializeField] UIScrollView scrollView;

    // イベント上部の表示周り
    [SerializeField] TermNavigationBar navigationBar;
    [SerializeField] BannerLoader banner;

    // ラッキーバッグ表示位置
    [SerializeField] GameObject luckyBagsParentPos;

    // AvatarViewを初期化する度に、画像と名称を更新する必要があるので
    [SerializeField] UIPairAvatarView avatarView;
    [SerializeField] NGUIAvatarIcon maleIcon;
    [SerializeField] NGUIAvatarIcon femaleIcon;
    [SerializeField] UILabel maleCoordinateLabel;
    [SerializeField] UILabel femaleCoordinateLabel;
    [SerializeField] UI2DSpriteLoader bagIconLoader;

    // 男女AvatarView更新タイミング
    [SerializeField] float avatarViewRefreshSecond;

    List<LuckyBagItem> items;

    public void Initialize(Action<EvtLuckyBag> onBuy)
    {
        var model = Game.Evt.luckyBagSale;

        items = new List<LuckyBagItem>();

        // タイトルと期間
        navigationBar.SetTitle(Localization.Get("LuckyBagView.Title"), model.startAt, model.endAt);

        // バナー
        banner.LoadImage(model.bannerImagePath, true);

        UpdateLuckyBags(onBuy);
    }

    void UpdateLuckyBags(Action<EvtLuckyBag> onBuy)
    {
        foreach (var bag in Game.Evt.luckyBagSale.luckyBags)
        {
            var item = luckyBagItem.InstantiateTo<LuckyBagItem>(luckyBagsParentPos.transform);
            item.Initialize(bag);
            // Every item gets the same buy callback, supplied by LuckyBagWindow.
            item.onBuy = onBuy;
            items.Add(item);
        }

        scrollView.ResetPosition();
    }

    void UpdateAvatarView()
    {
        var evt = Game.Evt.luckyBagSale;
        var coordinate = evt.SampleRecommendCoordinate();

        maleCoordinateLabel.text   = coordinate.maleCoordinateName;
        femaleCoordinateLabel.text = coordinate.femaleCoordinateName;

        // Both avatars are loaded into the pair view first; the two icons are then bound to its
        // first and second avatar controls.
        avatarView.Load(coordinate.maleAvatar, false, coordinate.femaleAvatar, false);

        bagIconLoader.Load(coordinate.iconAssetPath);

        maleIcon.SetNGUIAvatar(avatarView.FirstAvatarControl);
        femaleIcon.SetNGUIAvatar(avatarView.SecondAvatarControl);
    }

    void Start()
    {
        StartCoroutine(RecommendRefresh());
    }

    IEnumerator RecommendRefresh()
    {
        // One wait object is reused for every pause.
        var time = new WaitForSeconds(avatarViewRefreshSecond);
        while (true)
        {
            // バナーの更新完了を待ってからアバターを表示
            if (items.Exists(i => i.loader.IsLoading == true))
            {
                yield return null;
            }
            else
            {
                UpdateAvatarView();
                yield return time;
            }
        }
    }

    public void OnLineUpButtonClicked()
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LuckyBagLineupWindow>();
        window.Initialize();
        window.Open();
    }
}
