/*
 * Root of the in-game HUD. It owns the IngamePanel, and Initialize builds the reap UI, the shop
 * and the trade panel, which other code reaches through properties along with the panel's icon
 * transforms. Most public methods pass refresh requests on to the panel's Status, Rank or Menu
 * parts. At home, Initialize wires the shop button and subscribes to the trade-mode flag to open
 * or close the trade panel; in another territory only the panel is set up. The tutorial hooks
 * disable the HUD buttons and highlight the shop button when the step allows it. Buttons are
 * re-enabled only at the finishing step.
 */
using UnityEngine;
using UniRx;
using Model;

using Tutorial;
using UnityEngine.SocialPlatforms.Impl;

public class IngameUIRoot : BaseUI
{
  [SerializeField]
  private IngamePanel ingamePanel;       // 各種パネル管理
  [SerializeField]
  private Transform shopRoot;
  private Shop shop;
  [SerializeField]
  private Transform reapUIRoot;
  private FacilityReapUI reapUI;

  private TradePanel tradePanel;

  // ショップクラスの取得
  public Shop Shop
  {
    get
    {
      return shop;
    }
  }

  // 倉庫-段位取得ボタンクラスの取得(Live2D取得演出呼び出しに必要)
  public FacilityReapUI ReapUI
  {
    get
    {
      return reapUI;
    }
  }

  public IngamePanel IngamePanel
  {
    get
    {
      return ingamePanel;
    }
  }

  /*** for Introduction ***/

  // お金アイコンTransform取得
  public Transform moneyIconTransform
  {
    get
    {
      return ingamePanel.Status.MoneyIconTransform;
    }
  }

  // クリスタルアイコンTransform取得
  public Transform crystalIconTransform
  {
    get
    {
      return ingamePanel.Status.DiamondIconTransform;
    }
  }

  // ランクアイコンTransform取得
  public Transform rankIconTransform
  {
    get
    {
      return ingamePanel.Rank.AchievementTransform;
    }
  }

  // 経験値バーTransform取得
  public Transform expSliderTransform
  {
    get
    {
      return ingamePanel.Rank.ExpTransform;
    }
  }

  // ランクポイントバーTransform取得
  public Transform rankSliderTransform
  {
    get
    {
      return ingamePanel.Rank.RankTransform;
    }
  }

  // パレードサマリーTransform取得
  public Transform paradeSummaryTransform
  {
    get
    {
      return ingamePanel.ParadeSummary.transform;
    }
  }

  // ショップボタンTransform取得
  public Transform shopButtonTransform
  {
    get
    {
      return ingamePanel.ShopButton.transform;
    }
  }

  // ホームへ戻るボタンTransform
  public Transform homeButtonTransform
  {
    get
    {
      return ingamePanel.HomeButton.transform;
    }
  }

  // 初期化
  public void Initialize()
  {
    // IngamePanelの初期化
    ingamePanel.Open(false);

    // The reap UI is created, moved under reapUIRoot and closed without animation, so it starts
    // hidden.
    reapUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<FacilityReapUI>();
    Util.Reparent(reapUIRoot.gameObject, reapUI.gameObject);
    reapUI.Close(animation: false);

    // The shop is created in every territory, but it receives Initialize with the user only in the
    // home branch below.
    shop = SingletonBehaviour<UIManager>.Instance.GenerateUI<Shop>();
    Util.Reparent(shopRoot.gameObject, shop.gameObject);

    // The trade panel becomes a child of this UI with a fixed BaseDepth of -4.
    this.tradePanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradePanel>();
    this.AddChild(this.tradePanel);
    this.tradePanel.BaseDepth = -4;

    if (SceneContext.IsHome)
    {
      this.ingamePanel.InitializeForMyTerritory(() => shop.Open());
      this.shop.Initialize(Game.User);
      // AddTo(this) ties the subscription to this object's lifetime, so TradeMode runs for each
      // value of IsTradeMode only while the root exists.
      TradeManager.State.IsTradeMode.Subscribe(isTradeMode =>
        this.TradeMode(isTradeMode)).AddTo(this);
    }
    else
    {
      this.ingamePanel.InitializeForOtherTerritory();
    }
  }

  // お金の表示を更新する.
  public void UpdateMoneyLabel()
  {
    ingamePanel.Status.UpdateMoneyLabel();
  }

  // クリスタルの表示を更新する.
  public void UpdateCrystalLabel()
  {
    ingamePanel.Status.UpdateCrystalLabel();
  }

  // アバターの表示を更新する.
  public void UpdateAvatarLabel()
  {
    ingamePanel.Status.UpdateAvatarLabel();
  }

  // 人気度の表示を更新する.
  public void UpdatePopularityLabel()
  {
    ingamePanel.Status.UpdatePopularityLabel();
  }

  /// <summary>
  /// 大学TOP数表示を更新する.
  /// </summary>
  public void UpdateUniversityTopCountLabel()
  {
    ingamePanel.Status.UpdateUniversityTopCountLabel();
  }

  /// <summary>
  /// 経験値の表示を更新する
  /// </summary>
  public void UpdateExpPointLabel(bool animate = true)
  {
    ingamePanel.Rank.UpdateExpPointLabel(animate);
  }

  // ランクポイントの表示を更新する.
  public void UpdateRankPoint(bool animate = true)
  {
    ingamePanel.Rank.UpdateRankPoint(animate);
  }

  public void UpdateCrystalSale()
  {
    ingamePanel.UpdateCrystalSale();
  }

  // フレンド申請数の更新
  public void RefreshReceivedFriendRequestCount(int count)
  {
    ingamePanel.Menu.RefreshReceivedFriendRequestCount(count);
  }

  // NewアイコンのONOFF切り替え
  public void SetActiveNewIcon(bool isActive)
  {
    ingamePanel.SetActiveNewIcon(isActive);
  }

  // 事前取得できるアイテムの総数表示
  public void UpdateShopTotalCountIcon()
  {
    ingamePanel.UpdateShopTotalCountIcon();
  }

  // どの施設にアイテムがどのくらいあるのか
  public void UpdateShopCountIcon(MstFacility mstFacility)
  {
    ingamePanel.UpdateShopCountIcon(mstFacility);
  }

  // 昇段位した時のエフェクト
  public void AchievementChangeEffect(bool shine)
  {
    ingamePanel.Rank.UpdateRankIcon();
  }

  /// <summary>
  /// ランクアイコン光らせエフェクトの初期化
  /// </summary>
  public void ForceShineRankIcon()
  {
    ingamePanel.Rank.ForceShineRankIcon();
  }

  public bool SetActiveTradeSummary
  {
    set
    {
      ingamePanel.Status.SetActiveTradeSummary = value;
    }
  }

  /// <summary>
  /// Opens or closes the panel only when its state differs from the requested one, so a repeated
  /// flag value does nothing.
  /// </summary>
  private void TradeMode(bool tradeEnable)
  {
    if(tradeEnable && !this.tradePanel.IsOpen)
    {
      this.tradePanel.Open();
    }
    else if(!tradeEnable && this.tradePanel.IsOpen)
    {
      this.tradePanel.Close();
    }
  }

  public void OnEnterTutorial(Tutorial.Event e)
  {
    LockAllButtonForTutorial(true);

    // After the lock above, only the shop button is re-enabled. A downward indicator is placed 25
    // units above it, one depth above this UI's base.
    if (e.stepGroup.IsShopUseable)
    {
      ingamePanel.ShopButton.isEnabled = true;

      var ind = Tutorial.IndicatorFactory.GenerateForUI(ingamePanel.ShopButton.gameObject, new Vector2(0, 25), Indicator.Direction.Down);
      ind.BaseDepth = base.BaseDepth + 1;
    }
  }

  public void OnExitTutorial(Tutorial.Event e)
  {
    // Exiting any step group other than the one tagged FinishTutorial leaves the buttons locked;
    // only that step opens the church window and unlocks them.
    if (e.stepGroup.EventTag != "FinishTutorial")
    {
      return;
    }
    // 協会ウィンドウを開く
    SingletonBehaviour<UIManager>.Instance.PresentUI("ChurchWindow");

    LockAllButtonForTutorial(false);
  }

  private void LockAllButtonForTutorial(bool locked)
  {
    // GetComponentsInChildren without arguments skips inactive objects, so buttons under hidden
    // children keep their current state.
    var buttons = this.IngamePanel.gameObject.GetComponentsInChildren<UIButton>();
    foreach (var button in buttons)
    {
      button.isEnabled = !locked;
    }
  }
}
