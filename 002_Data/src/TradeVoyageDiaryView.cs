/*
 * Shows one diary page during a voyage: a title, body text, the captain avatar with a given
 * animation and, optionally, a grid of per-event differences. The three-argument Initialize sets
 * the labels, starts the avatar load and hides the check mark. The five-argument overload builds
 * the difference grid, delegates to the first overload and then may show the captain-selected
 * mark. A difference row appears when the event's own diff is nonzero, or when it is a negative
 * choice in a group event and the group's negative choices sum to nonzero.
 */
using Model;
using UniLinq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 出港：出港日誌 - 日誌に表示するView
/// 2016/11/14
/// </summary>
public class TradeVoyageDiaryView : TradeVoyageDiaryBaseView
{
    #region UnityEditor
    [SerializeField]
    UIAvatarView avatarView;

    [SerializeField]
    UILabel dayLabel;

    [SerializeField]
    UILabel diaryTextLabel;

    [SerializeField]
    UIGrid resultTextGrid;

    [SerializeField]
    Prefab eventResultElement;

    [SerializeField]
    GameObject selectedObj;

    [SerializeField]
    UILabel selectedLabel;

    TradeShipModel tradeShip;

    #endregion


    #region public Method

    /// <summary>
    /// Initialize – 出港　CategoryDays, 帰港　CompleteTimeZone　の場合に表示
    /// </summary>
    public void Initialize(string titleText, string resultText, AnimationRequest animRequest)
    {
        // Stored here because LoadAvatarView reads the captain from tradeShip.Voyage.
        tradeShip = Game.User.TradeShip;

        //表題
        dayLabel.text = titleText;

        //本文
        diaryTextLabel.text = resultText;

        //UIAvatarViewをロードする
        LoadAvatarView(animRequest);

        //チェックマーク非表示
        selectedObj.SetActive(false); 
    }

    /// <summary>
    /// Initialize - TRADEMAPに遷移する事によって、リロードされるのでEventの内容を全て取ることができます
    /// </summary>
    public void Initialize(string titleText, string resultText, bool isShowResultElement, TradeShipVoyageEventModel voyageEvent, AnimationRequest animRequests)
    {
        // Must be set before SetDiffResultElement, since GetNegativeSelectedList reads
        // tradeShip.Voyage.
        tradeShip = Game.User.TradeShip;

        //差分要素を作成する
        if (isShowResultElement) SetDiffResultElement(voyageEvent);

        // This call hides the check mark, so showing the mark has to come after it.
        Initialize(titleText, resultText, animRequests);

        //判定に応じて表示を変更
        if(voyageEvent.IsRetire)
        {
            // Retire events show the mark only when the voyage auto-retired; any other event shows
            // it whenever the user did not make the choice.
            if(tradeShip.Voyage.IsAutoRetired) ShowCaptainSelectedLabel();
        }
        else if (!voyageEvent.IsUserSelected)
        {
            ShowCaptainSelectedLabel();
        }
    }

    #endregion


    #region private Method

    /// <summary>
    /// チェックマーク表示
    /// </summary>
    private void ShowCaptainSelectedLabel()
    {
        // No hiding path here; the mark starts hidden through the three-argument Initialize.
        selectedObj.SetActive(true);
        selectedLabel.text = Localization.Get("TradeShip.VoyageDiary.CaptainSelected");
    }

    /// <summary>
    /// 差分を表示する
    /// </summary>
    private void SetDiffResultElement(TradeShipVoyageEventModel voyageEvent)
    {
        //### 喪失したコンテナ数 ###　喪失したコンテナ数は結果メッセージが無いのでどんな状態でも表示する
        if (voyageEvent.LostContainerIds.Count != 0)
        {
            //喪失したコンテナの結果要素を作成
            CreateResultElement(TradeEventResultElementBase.ResultType.ContainerText, voyageEvent);
        }

        //### 耐久力 ###
        if (voyageEvent.Diff.Durability != 0)
        {
            //耐久力の結果要素を作成
            CreateResultElement(TradeEventResultElementBase.ResultType.Durability, voyageEvent);
        }
        else if(voyageEvent.IsGroupEvent && !voyageEvent.IsPositiveSelected)
        {
            //グループイベントの場合、そして今見ているイベントがネガティブなのが選んでいる場合
            //グループになっている他イベントの差分を取る
            var otherNegativeEvents = GetNegativeSelectedList(voyageEvent);
            // Example: this event's durability diff is 0 and the group's negative-selected events
            // have -10 and 0; the sum is -10, so a durability row is added, still initialised with
            // this event.
            var diffDurabilitySum = otherNegativeEvents.Sum(e => e.Diff.Durability);
            if (diffDurabilitySum != 0)
            {
                //耐久力の結果要素を作成
                CreateResultElement(TradeEventResultElementBase.ResultType.Durability, voyageEvent);
            }
        }

        //### お金 ###
        if (voyageEvent.Diff.Money != 0)
        {
            //お金の結果要素を作成
            CreateResultElement(TradeEventResultElementBase.ResultType.Money, voyageEvent);
        }
        else if (voyageEvent.IsGroupEvent && !voyageEvent.IsPositiveSelected)
        {
            //グループイベントの場合、そして今見ているイベントがネガティブなのが選んでいる場合
            //グループになっている他イベントの差分を取る
            var otherNegativeEvents = GetNegativeSelectedList(voyageEvent);
            // Same group fallback as durability, applied to money.
            var diffMoneySum = otherNegativeEvents.Sum(e => e.Diff.Money);

            if (diffMoneySum != 0)
            {
                //お金の結果要素を作成
                CreateResultElement(TradeEventResultElementBase.ResultType.Money, voyageEvent);
            }
        }

        //### 燃料 ###
        if (voyageEvent.Diff.Fuel != 0)
        {
            //燃料の結果要素を作成
            CreateResultElement(TradeEventResultElementBase.ResultType.Fuel, voyageEvent);
        }
        else if (voyageEvent.IsGroupEvent && !voyageEvent.IsPositiveSelected)
        {
            //グループイベントの場合、そして今見ているイベントがネガティブなのが選んでいる場合
            //グループになっている他イベントの差分を取る
            var otherNegativeEvents = GetNegativeSelectedList(voyageEvent);
            // Same group fallback again, applied to fuel.
            var diffFuelSum = otherNegativeEvents.Sum(e => e.Diff.Fuel);
            if (diffFuelSum != 0)
            {
                //燃料の結果要素を作成
                CreateResultElement(TradeEventResultElementBase.ResultType.Fuel, voyageEvent);
            }
        }
    }

    /// <summary>
    /// 新しく結果要素を生成するメソッド
    /// </summary>
    private void CreateResultElement(TradeEventResultElementBase.ResultType type, TradeShipVoyageEventModel voyageEvent)
    {
        var eventResult = this.eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform); //Prefabを生成
        // Each row receives the whole event plus the type, so the element decides which value it
        // displays.
        eventResult.Initialize(type, voyageEvent);
    }

    /// <summary>
    /// Load Avatars, map their animations - ロードと各アバターのアニメーションを実行
    /// </summary>
    private void LoadAvatarView(AnimationRequest animRequest)
    {
        var avatarId = this.tradeShip.Voyage.CaptainAvatarId;
        avatarView.PrepareLoadingIcon();
        // The fetch is asynchronous; the animation request below is assigned immediately, before
        // the avatar may have loaded.
        AvatarModelPool.Fetch(avatarId).Done(avatar =>
        {
            avatarView.Load(avatar);
        });

        avatarView.AnimationRequest = animRequest;
    }

    /// <summary>
    /// グループになっている他イベントのマイナス要素を取る
    /// </summary>
    private List<TradeShipVoyageEventModel> GetNegativeSelectedList(TradeShipVoyageEventModel voyageEvent)
    {
        // EventGroupId is read with .Value, so this is called only from the IsGroupEvent branches;
        // it returns the group's events whose choice was not positive.
        return tradeShip.Voyage.SearchGroupEvent(voyageEvent.EventGroupId.Value).Where(e => !e.IsPositiveSelected).ToList();
    }

    #endregion
}
