/*
 * Builds the end-of-voyage diary page from the current user's trade ship and the given diary
 * entry. Initialize first checks that a voyage with events exists and that the diary category is
 * General. If any voyage event is a retire, it uses a fixed text, the tired avatar animation and
 * the retire sound. Otherwise an appraisal derived from the durability rate picks the text,
 * animation and sound. It then fills the auto-retire check mark, the grid of resource differences,
 * the rank and exp labels and the ability-up button. OnAppear later launches the rank and exp
 * icons, which relies on Initialize having stored the diary and the effect flag.
 */
using Model;
using System;
using UniLinq;
using UnityEngine;

/// <summary>
/// 出港：出港日誌 - 帰港直前用
/// 2016/11/21
/// </summary>
public class TradeVoyageCompleteView : TradeVoyageDiaryBaseView
{
    #region UnityEditor
    [SerializeField]
    UIAvatarView avatarView;

    [SerializeField]
    UILabel diaryTextLabel;

    [SerializeField]
    UIGrid resultTextGrid;

    [SerializeField]
    Prefab eventResultElement;

    [SerializeField]
    Transform rankIconLauncherPosition;

    [SerializeField]
    Transform expIconLauncherPosition;

    [SerializeField]
    UILabel rankLabel;

    [SerializeField]
    UILabel expLabel;

    [SerializeField]
    GameObject selectedObj;

    [SerializeField]
    UILabel selectedLabel;

    [SerializeField]
    GameObject abilityUpAvatarListButton;

    TradeShipModel tradeShip;
    TradeShipVoyageDiaryModel voyageDiary;
    /// <summary>
    /// Set by Initialize and cleared in the first OnAppear that sees it true, so the icon effect
    /// plays at most once per Initialize.
    /// </summary>
    bool isEffect;
    /// <summary>
    /// Subscriber for the ability-up list button; OnAbilityUpAvatarListButton invokes it only when
    /// assigned.
    /// </summary>
    public Action onAbilityUpAvatarListButton;

    #endregion


    #region public Method

    /// <summary>
    /// Initialize
    /// </summary>
    public void Initialize(TradeShipVoyageDiaryModel voyageDiary, bool isEffect)
    {
        // All private helpers below read tradeShip.Voyage, so the checks that follow guard every
        // later step.
        this.tradeShip = Game.User.TradeShip;
        this.voyageDiary = voyageDiary;
        this.isEffect = isEffect;

        //Voyageがない時例外を送出
        if (tradeShip.Voyage == null)
        {
            // The fields above are already assigned when any of these exceptions is thrown, but no
            // UI has been changed yet.
            throw new Exception("Missiong Voyage");
        }

        //Voyage内にVoyageEventがない時は異常事態なので例外を送出
        if (tradeShip.Voyage.VoyageEvents.IsEmpty())
        {
            throw new Exception("Missiong Voyage Event");
        }

        //Complete画面はGeneralしか対応しない
        if (voyageDiary.Category != VoyageDiaryCategory.General)
        {
            // Other categories are rejected here, so the rest of the method can assume a General
            // diary.
            throw new Exception("This view will support only Category.General, actual :  " + voyageDiary.Category.ToString());
        }

        //次の処理の為、VoyageEvents内にリタイアがあるか調べる
        var isExistRetire = tradeShip.Voyage.VoyageEvents.Exists(ve => ve.IsRetire);

        // A single retire event anywhere in the voyage overrides the appraisal path entirely,
        // including text, avatar animation and sound.
        if(isExistRetire)
        {
            //AvatarViewをロードする
            LoadAvatarViewForRetire();

            //結果時のテキストをセットする
            SetRetireText();

            //もし演出オンの場合はリタイアのサウンドを再生
            if(isEffect)
            {
                PlaySoundForRetire();
            }
        }
        else
        {
            //冒険の評価
            var appraisal = tradeShip.CurrentDurabilityRateByStarted.RateToVoyageAppraisal();

            //AvatarViewをロードする
            LoadAvatarView(appraisal);

            //結果時のテキストをセットする
            SetResultTexts(appraisal);

            //もし演出オンの場合はサウンドを再生
            if(isEffect)
            {
                PlaySound(appraisal);
            }
        }

        //キャプテンに選んだ表示
        ShowCaptainSelectedLabel();

        //EventResultの要素を作成
        SetElements();

        //階級と経験値
        SetLabels();

        //ボタンON/OFF
        SetButton();
    }

    protected override void OnAppear()
    {
        base.OnAppear();

        //経験値、階級のエフェクトを表示する
        if (isEffect)
        {
            // Points come from the diary's reward, not from the voyage, matching what SetLabels
            // displays.
            LaunchIcons(voyageDiary.Reward.RankPoint, voyageDiary.Reward.ExpPoint);

            //エフェクトは一回のみ表示できるようにしている
            isEffect = false;
        }
    }

    #endregion


    #region private Method

    /// <summary>
    /// 自動リタイアした場合に表示する
    /// </summary>
    private void ShowCaptainSelectedLabel()
    {
        // Hidden first so that a non-auto-retired voyage never keeps the mark from an earlier
        // Initialize.
        selectedObj.SetActive(false);

        if (!tradeShip.Voyage.IsAutoRetired)
        {
            return;
        }

        selectedObj.SetActive(true);
        selectedLabel.text = Localization.Get("TradeShip.VoyageDiary.CaptainSelected");
    }

    /// <summary>
    /// 全ての差分の要素を 「Gridで並ぶ」分作る
    /// </summary>
    private void SetElements()
    {
        // Walks backwards so that detaching a child does not shift the indices still to be
        // visited; detaching also removes the child from the grid at once, because Destroy only
        // takes effect later in the frame.
        for (int i = resultTextGrid.transform.childCount - 1; i >= 0; i--)
        {
            var oldChild = resultTextGrid.transform.GetChild(i);
            oldChild.SetParent(null);
            Destroy(oldChild.gameObject);
        }

        //### 喪失したコンテナ数
        var lostContainerCount = tradeShip.Voyage.VoyageEvents.Select(e => e.LostContainerIds.Count).Sum();

        // One container row for the whole voyage when the sum of lost containers is nonzero; for
        // example, events losing 2 and 0 give 2, so one row.
        if (lostContainerCount != 0)
        {
            var container = eventResultElement.InstantiateTo<TradeCompleteResultElement>(resultTextGrid.transform);
            container.InitializeForContainerText();
        }

        //### 耐久力
        var durabilityAfter = tradeShip.Voyage.StartedDurability + tradeShip.Voyage.TotalDurabilityDiff;
        // Example: started 100 with a total diff of -30 gives 70 and a row reading 100→70; a total
        // diff of 0 adds no row.
        if (tradeShip.Voyage.StartedDurability != durabilityAfter)
        {
            var eventResult = eventResultElement.InstantiateTo<TradeCompleteResultElement>(resultTextGrid.transform);
            eventResult.InitializeForDiff(TradeEventResultElementBase.ResultType.Durability, tradeShip.Voyage.StartedDurability, durabilityAfter);
        }

        //### お金
        var moneyAfter = tradeShip.Voyage.StartedMoney + tradeShip.Voyage.TotalMoneyDiff;
        if (tradeShip.Voyage.StartedMoney != moneyAfter)
        {
            var eventResult = eventResultElement.InstantiateTo<TradeCompleteResultElement>(resultTextGrid.transform);
            eventResult.InitializeForDiff(TradeEventResultElementBase.ResultType.Money, tradeShip.Voyage.StartedMoney, moneyAfter);
        }

        //### 燃料
        //計算が複雑なので、メソッドを切り出しクライアント側でも同じ結果が求まるようにしてあります
        var route = tradeShip.Voyage.MstOceanRoute;
        // Route time in minutes is rounded up, so 90.2 minutes costs 91 fuel.
        var minute = (int)Math.Ceiling(route.RequiredMinutes(tradeShip).TotalMinutes);
        // Example: started 200, 91 minutes and a fuel diff of +10 give 200 - 91 + 10 = 119.
        var fuelAfter = tradeShip.Voyage.StartedFuel - minute + tradeShip.Voyage.TotalFuelDiff;

        //リタイヤならば燃料は常に0
        if (tradeShip.Voyage.IsRetiredComplete) { fuelAfter = 0; }

        // After a retired completion the row shows started→0, unless the ship started with 0 fuel.
        if (tradeShip.Voyage.StartedFuel != fuelAfter)
        {
            var eventResult = eventResultElement.InstantiateTo<TradeCompleteResultElement>(resultTextGrid.transform);
            eventResult.InitializeForDiff(TradeEventResultElementBase.ResultType.Fuel, tradeShip.Voyage.StartedFuel, fuelAfter);
        }
    }

    /// <summary>
    /// 階級と経験値 をセットする
    /// </summary>
    private void SetLabels()
    {
        rankLabel.text = voyageDiary.Reward.RankPoint.ToString();
        expLabel.text = voyageDiary.Reward.ExpPoint.ToString();
    }

    /// <summary>
    /// リタイア時のテキストをセットする
    /// </summary>
    private void SetRetireText()
    {
        //リタイヤメッセージは固定を使う
        this.diaryTextLabel.text = Localization.Get("TradeShip.VoyageDiary.Retire.Complete");
    }

    /// <summary>
    /// 結果時のテキストをセットする
    /// </summary>
    private void SetResultTexts(TradeDecorator.VoyageAppraisal appraisal)
    {
        //船の被害が最も大きい位置のEventを抜き出す
        var selectedEvents = tradeShip.Voyage.VoyageEvents.Where(ve => ve.IsDamageable);
        TradeShipVoyageEventModel maxDamageEvent = null;

        if (selectedEvents.Any())
        {
            // Sorting descending and taking Last yields the smallest, that is the most negative,
            // durability diff; diffs -5, -20 and 0 pick -20. When no event is damageable, null is
            // passed on.
            maxDamageEvent = selectedEvents.OrderByDescending(e => e.Diff.Durability).Last();
        }

        //Voyageが終了した時のメッセージ : Retireでも使用する（※戻ってきたら終了という処理になっている為）
        var completeEvent = tradeShip.Voyage.VoyageEvents.Find(e => e.IsComplete);
        // completeEvent.Id is read directly, so the events are expected to contain a complete
        // event.
        this.diaryTextLabel.text = appraisal.CreateVoyageCompleteText(completeEvent.Id, maxDamageEvent);
    }

    /// <summary>
    /// 一般処理
    /// </summary>
    private void LoadAvatarCommon()
    {
        var avatarId = tradeShip.Voyage.CaptainAvatarId;
        avatarView.PrepareLoadingIcon();
        // The fetch completes asynchronously; callers set AnimationRequest right after this
        // returns, possibly before the avatar has loaded.
        AvatarModelPool.Fetch(avatarId).Done(avatar =>
        {
            avatarView.Load(avatar);
        });
    }

    /// <summary>
    /// Avatarをロードする
    /// </summary>
    private void LoadAvatarViewForRetire()
    {
        LoadAvatarCommon();
        avatarView.AnimationRequest = AnimationRequest.Avatar.Tired();
    }

    /// <summary>
    /// Avatarをロードする
    /// </summary>
    private void LoadAvatarView(TradeDecorator.VoyageAppraisal appraisal)
    {
        LoadAvatarCommon();
        avatarView.AnimationRequest = appraisal.ApparaisalToAvatarAnimation();
    }

    //### Sound用メソッド
    #region private Method

    /// <summary>
    /// 判定に応じてサウンド再生を行う
    /// </summary>
    void PlaySound(TradeDecorator.VoyageAppraisal appraisal)
    {
        var soundName = appraisal.AppraisalToSound();
        // Both sound paths play through PlaySoundEvacuateBgm with the same 0.3f argument.
        SoundManager.Instance.PlaySoundEvacuateBgm(soundName, 0.3f);
    }

    void PlaySoundForRetire()
    {
        //リタイヤする時のサウンド再生
        var soundName = "se_trade_retire";
        SoundManager.Instance.PlaySoundEvacuateBgm(soundName, 0.3f);
    }
    #endregion


    /// <summary>
    /// 経験値、階級のエフェクトを表示する
    /// </summary>
    void LaunchIcons(int rankPoint, int expPoint)
    {
        // Both icon effects start from the world positions of the serialized launcher transforms
        // and use the Homing type.
        IngameController.Instance.AddRankPoint(rankPoint, this.rankIconLauncherPosition.position, IconLauncher.Type.Homing);
        IngameController.Instance.AddExp(expPoint, this.expIconLauncherPosition.position, IconLauncher.Type.Homing);
    }

    /// <summary>
    /// エフェクトテスト用
    /// </summary>
    [SerializeField]
    bool test = false;
    /// <summary>
    /// Editor hook: ticking test in the inspector fires LaunchIcons with 10 and 10, then unticks
    /// itself so it fires only once.
    /// </summary>
    void OnValidate()
    {
        if (test)
        {
            LaunchIcons(10, 10);
            test = false;
        }
    }

    /// <summary>
    /// ボタンのON/OFF
    /// </summary>
    void SetButton()
    {
        // The button is shown only if at least one event carries an avatar ability diff.
        var isEvent = tradeShip.Voyage.VoyageEvents.Exists(
                e => e.AvatarAbilityDiffModels.Count() > 0);
        abilityUpAvatarListButton.SetActive(isEvent);
    }

    #endregion


    #region Button EventHandler

    /// <summary>
    /// 能力が上がったキャプテンリスト の表示ボタン
    /// </summary>
    public void OnAbilityUpAvatarListButton()
    {
        if (onAbilityUpAvatarListButton != null)
        {
            onAbilityUpAvatarListButton();
        }
    }

    #endregion
}
