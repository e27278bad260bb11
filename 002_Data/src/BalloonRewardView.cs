/*
 * Runs the balloon event's reward screen, with three tabs (shipment, point and ranking), each a
 * child view created through UIManager and swapped when its tab button is pressed. Every tab
 * switch locks the UI until the new view reports it has appeared, fetches fresh state with
 * BalloonRewardModel.Index, and when that resolves initializes the view and connects its item
 * callbacks back to this screen. Tapping a costume reward toggles a color picker, picking a color
 * toggles its mannequin panel, and a long press shows a production detail panel beside the item.
 * Press-ups, drags and touches on other parts close these pop-ups. currentTabType records the open
 * tab and also indexes the button arrays.
 */
using System.Linq;
using MstCostume = Model.MstCostume;
using MstItem = Model.MstItem;
using MstCostumeColor = Model.MstCostumeColor;
using UniPromise;
using UnityEngine;
using System;

/// <summary>
/// あいさつ風船イベント：リワード画面
/// </summary>
public class BalloonRewardView : BaseUI
{
	// タブタイプ
	private enum TabType
	{
		/// <summary>
		/// The values 0, 1 and 2 index rewardButtonArray and rewardButtonSpriteArray in
		/// ChangeSelectButton, so the inspector arrays must follow this order; Shipment is also the
		/// default value of currentTabType.
		/// </summary>
		Shipment,
		Point,
		Ranking
	}

	// ボタンの背景名
	[SerializeField] string buttonBackName;

	// アクティブ時のスプライト名
	[SerializeField] string activeSpriteName;

	// 非アクティブ時のスプライト名
	[SerializeField] string negativeSpriteName;

	// ローディングのアイコンPrefabを置くゲームオブジェクト
	[SerializeField] GameObject loadingIconPos;

	// 切り替えボタンのボタンの種類
	[SerializeField] UIButton[] rewardButtonArray;

	// 切り替えボタンのスプライト
	[SerializeField] UISprite[] rewardButtonSpriteArray;

	// リワード切り替えメニュー
	[SerializeField] GameObject changeRewardMenu;

	// ヘッダータブ
	[SerializeField] GameObject navigationBar;

	// 戻るボタン
    [SerializeField] UIButton backButton;

	// イベント終了時の表示物
	[SerializeField] GameObject eventTermination;

	// クリック時のSEの名前
	[SerializeField] string itemClickSe;

	// タッチ判定
	[SerializeField] ApparelPressDetector[] pressDetectors;

	// アイテム詳細用プレハブ
	[SerializeField] Prefab detailUIPrefab;

	// アイテム詳細位置
	[SerializeField] GameObject detailUIPosition;

	// いま選択されてるのがどれなのかを示す
	private TabType currentTabType;

	// お届けでの画面を応対
	private BalloonRewardShipmentView shipmentView;

	// ポイントでの画面を応対
	private BalloonRewardPointView pointView;

	// ランキングでの画面を応対
	private BalloonRewardRankingView rankingView;

	// カラーピッカー
	private CostumeColorPicker colorPicker;

	// 現在選択しているMstCostume
	private MstCostume selectCostume;

	// 現在選択しているMstCostumeColor
	private MstCostumeColor selectCostumeColor;

	// コスチューム詳細
	private ProduceDetailUI detailUI;

	public override void Awake()
	{
		base.Awake();
		// A stack navigation gives this screen its own controller for the tab views it adds as
		// children.
		this.localNavigation = new NavigationController(this, NavigationController.NavigationType.Stack);
	}

	/// <summary>
	/// 初期表示時に事前の読み込み
	/// </summary>
	public void Initialize()
	{
		// Only the first call builds and loads the shipment view; later calls just connect the
		// press detectors again.
		if (shipmentView == null)
		{
			shipmentView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardShipmentView>();
			AddChild(shipmentView);
			shipmentView.Open(false);
			// A loading icon stays under loadingIconPos until Index resolves, and the Done handler
			// then deletes every child of that object.
			LoadingIcon.InstantiateTo(loadingIconPos, false);
			BalloonRewardModel
				.Index()
				.Done(cs =>
				{
					// The received ids are passed both on their own and inside the state object
					// cs.
					shipmentView.InitializeView(Game.Evt.balloon, cs.receivedRewardIds, cs);
					shipmentView.onItemClick = OnRewardItemClick;
					shipmentView.onItemLongPress = OnRewardItemLongPress;
					shipmentView.onItemPressUp = () =>
					{
						// リワードのカラー選択があるなら閉じる
						CloseColorPicker();

						// リワード詳細画面が開いてるなら閉じる
						CloseCostumeDetailView();
					};
					shipmentView.onItemDrag = () =>
					{
						// リワードのカラー選択があるなら閉じる
						CloseColorPicker();

						// リワード詳細画面が開いてるなら閉じる
						CloseCostumeDetailView();
					};
					Util.DeleteAllChildren(loadingIconPos.transform);
				})
				.AddTo(this);

			// 期間イベントが終わっていたら受け取れない
			eventTermination.SetActive(!EvtBalloon.Current.IsActive);

			// お届けボタンを選択を切り替える
			ChangeSelectButton(TabType.Shipment);
		}

		// タッチ判定
		foreach (var detector in pressDetectors)
		{
			// Plain assignment replaces any earlier handler, so calling Initialize again does not
			// stack handlers.
			detector.onPressed = OnPressOther;
		}
	}

	void Start ()
	{
		// ピン留めされてたらそのシーンに戻るボタンを消す
		bool isRoot = navigation.RootUI == this;
		// When this screen is the root of its navigation there is no screen to return to, so the
		// back button is hidden.
		if (isRoot == true)
		{
			backButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// お届け一覧ボタンをクリックしたとき
	/// </summary>
	public void OnRewardShipmentButtonlicked()
    {
		// Pressing the tab that is already open returns before LockUI, so the UI never stays
		// locked.
		if (currentTabType == TabType.Shipment)
		{
			return;
		}

        // 初期化中は操作できなくする
        LockUI();

		// A view is created only once and reused on later switches.
		if (shipmentView == null)
		{
			shipmentView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardShipmentView>();
		}

		// 表示が完了したときのイベントを登録
		shipmentView.OnAppeared = () =>
		{
			// 処理を許可
			UnlockUI();
		};

		// 設定された子ウィンドウの一覧へ今処理しているインスタンスを追加する
		AddChild(shipmentView);

        // Only the other two tabs need handling, because the early return rules out Shipment.
        switch (currentTabType)
        {
            case TabType.Point:
				pointView.Close(true);
				shipmentView.Open(true);
                break;
            case TabType.Ranking:
				rankingView.Close(true);
				shipmentView.Open(true);
                break;
        }

		// Index is fetched again on every switch, so the view is rebuilt from the current server
		// state, including rewards received in other tabs.
		BalloonRewardModel
			.Index()
			.Done(cs =>
			{
				shipmentView.InitializeView(Game.Evt.balloon, cs.receivedRewardIds, cs);
				shipmentView.onItemClick = OnRewardItemClick;
                shipmentView.onItemLongPress = OnRewardItemLongPress;
                // Unlike the point tab, press-up and drag here only close the pop-ups and leave
                // the row selection alone.
                shipmentView.onItemPressUp = () =>
				{
					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
				shipmentView.onItemDrag = () =>
				{
					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
			})
            .AddTo(this);

        // 期間イベントが終わっていたら受け取れない
        eventTermination.SetActive(!EvtBalloon.Current.IsActive);

		// お届けボタンを選択を切り替える
		ChangeSelectButton(TabType.Shipment);
    }

	/// <summary>
	/// ポイント一覧ボタンをクリックしたとき
	/// </summary>
	public void OnRewardPointButtonClicked()
    {
		if (currentTabType == TabType.Point)
		{
			return;
		}

        // 初期化中は操作できなくする
        LockUI();

		if (pointView == null)
		{
			pointView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardPointView>();
		}

		// 表示が完了したときのイベントを登録
		pointView.OnAppeared = () =>
		{
			// 処理を許可
			UnlockUI();
		};

		// 設定された子ウィンドウの一覧へ今処理しているインスタンスを追加する
		AddChild(pointView);

        switch (currentTabType)
        {
            case TabType.Shipment:
				shipmentView.Close(true);
				pointView.Open(true);
                break;
            case TabType.Ranking:
				rankingView.Close(true);
				pointView.Open(true);
                break;
        }

		BalloonRewardModel
			.Index()
			.Done(cs =>
			{
				pointView.InitializeView(Game.Evt.balloon, cs.receivedRewardIds, cs);
				pointView.onItemClick = OnRewardItemClick;
                pointView.onItemLongPress = OnRewardItemLongPress;
                // The point view clears its own row selection on press-up and drag, besides
                // closing the pop-ups.
                pointView.onItemPressUp = () =>
				{
					// 他のリストアイテムを解除する
					pointView.HideSelectIcon();

					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
				pointView.onItemDrag = () =>
				{
					// 他のリストアイテムを解除する
					pointView.HideSelectIcon();

					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
				// Only the point view forwards touches on other parts to this screen, and
				// OnPressOther clears the point selection only while the point tab is current.
				pointView.onPressOther = OnPressOther;
			})
            .AddTo(this);

        // 期間イベントが終わっていたら受け取れない
        eventTermination.SetActive(!EvtBalloon.Current.IsActive);

		// お届けボタンを選択を切り替える
		ChangeSelectButton(TabType.Point);
    }

    /// <summary>
    /// ランキング一覧ボタンをクリックしたとき
    /// </summary>
    public void OnRewardRankingButtonClicked()
    {
		// As with the other tabs, pressing the open tab does nothing.
		if (currentTabType == TabType.Ranking)
		{
			return;
		}

        // 初期化中は操作できなくする
        LockUI();

		if (rankingView == null)
		{
			rankingView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardRankingView>();
		}

		// 表示が完了したときのイベントを登録
		rankingView.OnAppeared = () =>
		{
			// 処理を許可
			UnlockUI();
		};

		// 設定された子ウィンドウの一覧へ今処理しているインスタンスを追加する
		AddChild(rankingView);

        switch (currentTabType)
        {
            case TabType.Shipment:
				shipmentView.Close(true);
				rankingView.Open(true);
                break;
            case TabType.Point:
				pointView.Close(true);
				rankingView.Open(true);
				break;
        }

		BalloonRewardModel
			.Index()
			.Done(cs =>
			{
				rankingView.InitializeView(Game.Evt.balloon, cs.receivedRewardIds, cs);
				rankingView.onItemClick = OnRewardItemClick;
				rankingView.onItemLongPress = OnRewardItemLongPress;
				rankingView.onItemPressUp = () =>
				{
					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
				rankingView.onItemDrag = () =>
				{
					// リワードのカラー選択があるなら閉じる
					CloseColorPicker();

					// リワード詳細画面が開いてるなら閉じる
					CloseCostumeDetailView();
				};
			})
            .AddTo(this);

        // 期間イベントが終わっていたら受け取れない
        eventTermination.SetActive(!EvtBalloon.Current.IsActive);

		// お届けボタンを選択を切り替える
		ChangeSelectButton(TabType.Ranking);
    }

	/// <summary>
	/// 戻るボタンを押したとき
	/// </summary>
	public void OnBackButtonClicked()
	{
		// ナビゲーションがあるなら前のシーンに戻る
		if (navigation != null)
		{
			// Without a navigation controller the back button does nothing.
			navigation.Back();
		}
	}

	/// <summary>
	/// 選択しているもの以外を黒くする
	/// </summary>
	/// <param name="tabType"></param>
	private void ChangeSelectButton(TabType tabType)
	{
		string spriteName = null;
        currentTabType = tabType;

		// For example, when tabType is Point (1), button 1 gets activeSpriteName and buttons 0 and
		// 2 get negativeSpriteName.
		for (int i = 0; i < rewardButtonArray.Length; i++)
		{
			if (i != ((int)tabType))
			{
				spriteName = negativeSpriteName;
			}
			else
			{
				spriteName = activeSpriteName;
			}

			// UISpriteの更新
			rewardButtonSpriteArray[i].spriteName = spriteName;

			// UISpriteの更新後に再び値を代入しないとButtonのSpriteが元に戻る
			rewardButtonArray[i].normalSprite = spriteName;
		}
	}

    /// <summary>
    /// コスチューム受け取りリワードか判定
    /// </summary>
    private void OnRewardItemClick(BalloonRewardItemBase item)
    {
        // The costume is found from the reward's item id treated as a pattern id; any null along
        // the way leaves it null.
        var mstCostume = (MstCostume)null;

		if (item !=null)
		{
			if (item.EvtBalloonReward != null)
			{
				if (item.EvtBalloonReward.mstItemId != null)
				{
					mstCostume = MstCostume.FindByPatternID(item.EvtBalloonReward.mstItemId.Value);
				}
			}
		}
        // A null item or a reward that is not a costume only closes an open picker.
        if (mstCostume == null)
        {
            // コスチュームが選ばれてなければ色一覧を閉じて終了する
            CloseColorPicker();
            return;
        }

        OnItemClick(item, mstCostume);
    }

	/// <summary>
	/// アイテムリストをクリックした
	/// </summary>
	/// <param name="viewItem">クリックされたアイテム</param>
	/// <param name="mstCostume">Mst</param>
	private void OnItemClick(Component viewItem, MstCostume mstCostume)
	{
		// アイテムをタップした時のSEを鳴らす
		if (!string.IsNullOrEmpty(itemClickSe))
		{
			// The sound plays only when an SE name has been set.
			SingletonBehaviour<SoundManager>.Instance.PlaySound(itemClickSe);
		}

        // 選択されたリワードが同じで、色一覧が表示中なら閉じて終了する
        if (selectCostume == mstCostume && colorPicker != null)
        {
            // This toggle relies on CloseColorPicker clearing selectCostume, so tapping the same
            // costume again after it has closed opens the picker anew.
            CloseColorPicker();
            return;
        }

        // 色一覧を閉じてから、色一覧を開く
        CloseColorPicker();
        // The costume is recorded after the old picker has closed, because CloseColorPicker resets
        // selectCostume to null.
        selectCostume = mstCostume;
        OpenColorPicker(viewItem, selectCostume);
	}

	/// <summary>
	/// 他のパーツをタッチした時の処理
	/// </summary>
	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		// ポイント一覧
		if(currentTabType == TabType.Point)
		{
			// アイテムを選択してるアイコンを非表示にする
			pointView.HideSelectIcon();
		}

		// リワードのカラー選択があるなら閉じる
		CloseColorPicker();
	}

	/// <summary>
	/// 色一覧を開く
	/// </summary>
	/// <param name="viewItem">クリックされたアイテム</param>
	/// <param name="mstCostume">選ばれたコスチュームのMst</param>
	private void OpenColorPicker(Component viewItem, MstCostume mstCostume)
	{
		CostumeItemCollection costumes = Game.User.Costumes;
		// The picker starts from the user's own costume model that matches this costume.
		CostumeItemModel costumeModel = costumes.FindByMstCostume(mstCostume);
		this.colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		this.colorPicker.Initialize(costumeModel, viewItem);

		// 表示位座をアイテムの下にする
		this.colorPicker.offset = new Vector2(0f, 60f);

		// The color callback is connected and the selection reset before Open, so the picker opens
		// with no color selected.
		this.colorPicker.OnColorSelected = OnSelectCostumeColor;
		this.colorPicker.ResetSelectColor();
		this.colorPicker.Open();
	}

	/// <summary>
	/// 色一覧を閉じる
	/// </summary>
	private void CloseColorPicker()
	{
		// Close is called but the colorPicker reference is kept; clearing both selections makes
		// the next click open a fresh picker.
		if (this.colorPicker != null)
		{
			this.colorPicker.Close();
		}
		this.selectCostume = null;
		this.selectCostumeColor = null;
	}

	/// <summary>
	/// For example, picking red opens the mannequin with red, and picking red again closes it and
	/// clears the selection, while picking blue next switches the mannequin to blue.
	/// </summary>
	private void OnSelectCostumeColor(MstCostume mstCostume, MstCostumeColor mstCostumeColor)
	{
        // 同じカラーが選択された場合はマネキンパネルを閉じて終了する
        if(selectCostumeColor == mstCostumeColor)
        {
            selectCostumeColor = null;
            colorPicker.CloseMannequinPanel();
            colorPicker.ResetSelectColor();
            return;
        }

		// マネキンパネルを開く
		selectCostumeColor = mstCostumeColor;
		colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
	}

	/// <summary>
	/// A long press always closes the color picker first, and then opens a detail panel only for
	/// costume rewards.
	/// </summary>
	private void OnRewardItemLongPress(BalloonRewardItemBase item)
    {
		CloseColorPicker();

        var mstCostume = (MstCostume)null;

		if (item != null)
		{
			if (item.EvtBalloonReward != null)
			{
				if (item.EvtBalloonReward.mstItemId != null)
				{
					mstCostume = MstCostume.FindByPatternID(item.EvtBalloonReward.mstItemId.Value);
				}
			}
		}

        if (mstCostume == null)
        {
            return;
        }
        OnItemLongPress(item, mstCostume);
    }

	private void OnRankingItemLongPress(BalloonRewardItemBase item)
	{
		CloseColorPicker();

		var mstCostume = (MstCostume)null;

		if (item != null)
		{
			if (item.EvtBalloonReward != null)
			{
				if (item.EvtBalloonReward.mstItemId != null)
				{
					mstCostume = MstCostume.FindByPatternID(item.EvtBalloonReward.mstItemId.Value);
				}
			}
		}

        if (mstCostume == null)
        {
            return;
        }
        OnItemLongPress(item, mstCostume);
    }

    private void OnItemLongPress(Component viewItem, MstCostume mstCostume)
    {
        // Only one detail panel can exist at a time; CloseCostumeDetailView clears detailUI so
        // another can open.
        if (detailUI != null)
        {
            return;
        }

        // The recipe is looked up by the costume's id and handed to the panel with a null second
        // argument.
        var mstItemRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
        this.detailUI = this.detailUIPrefab.InstantiateTo<ProduceDetailUI>(this.detailUIPosition.transform);
        this.detailUI.Initialize(mstItemRecipe, null);

		var pos = viewItem.transform.position;

		// For example, on a 1080-pixel-high screen an item at screen y 600 or higher gets an
		// offset of -196 in its local space, and lower items get +196.
		float yOffset = 196f;
		if(UIManager.WorldToScreenPoint(pos).y >= Screen.height * 0.5f)
		{
			// 上にどかしてる
			yOffset = -yOffset;
		}

		// 長押ししたアイテムの下に表示
        this.detailUI.transform.position = viewItem.transform.TransformPoint(new Vector3(0f, yOffset));
    }

	/// <summary>
	/// Every child of detailUIPosition is deleted, not only the current panel, and detailUI is
	/// cleared so a later long press can open a new one.
	/// </summary>
	private void CloseCostumeDetailView()
	{
		this.detailUI = null;
		Util.DeleteAllChildren(this.detailUIPosition.transform);
	}
}
