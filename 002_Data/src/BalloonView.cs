/*
 * Drives the balloon event screen for either the player's own balloon or a neighbor's. Initialize
 * or InitializeNeighbor loads a BalloonModel asynchronously, then InitializeView builds one
 * CargoItem per cargo in the grid and wires the BalloonViewDetail panel's buttons back into this
 * class. Tapping a cargo stores it in selectingCargo. The pack, help and change actions all work
 * on that selection, lock the UI around a server call and clear the selection when done. Shipping
 * pays out the balloon reward and closes the screen, while a common conflict shows a message and
 * then closes or swaps the view.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

public class BalloonView : BaseUI
{
	[SerializeField]
	private Prefab cargoItemPrefab;

	[SerializeField]
	private GameObject loadingIconPos;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private BannerLoader bannerLoader;

	[SerializeField]
	private UILabel periodLabel;

	[SerializeField]
	private BalloonRewardDetailUI balloonRewardDetail;

	[SerializeField]
	private UILabel shipedLabel;

	[SerializeField]
	private UIButton showKingTrendButton;

	[SerializeField]
	private UIButton showRewardButton;

	[SerializeField]
	private UILabel neighborNameLabel;

	[SerializeField]
	private BalloonViewDetail detailView;

	/// <summary>
	/// One entry per cargo in grid order. GenerateCargoItems rebuilds it, and every entry's view is
	/// refreshed after each successful pack.
	/// </summary>
	private List<CargoItem>	cargoItems = new List<CargoItem>();
	private BalloonModel balloonModel;
	/// <summary>
	/// Only Initialize sets this to true. InitializeNeighbor leaves the field default of false,
	/// which switches the cargo items, the detail panel and conflict handling to neighbor behavior.
	/// </summary>
	private bool isOwnBalloon;
	/// <summary>
	/// The fever state last seen by the player. InitializeView takes it, and each shipping tap
	/// compares against it to notice a fever starting or ending in between.
	/// </summary>
	private bool isBalloonFever;

	/// <summary>
	/// 選択している荷物
	/// </summary>
	private CargoItem selectingCargo;
	/// <summary>
	/// Only InitializeNeighbor sets this, so it stays null for the own balloon. It is passed to the
	/// detail panel and the cargo items for friend checks.
	/// </summary>
	private UserProfileModel playerModel;

	/// <summary>
	/// 国王の目撃情報View
	/// </summary>
	private KingTrendView kingTrendView;

	/// <summary>
	/// 報酬一覧View
	/// </summary>
	private BalloonRewardView balloonRewardView;

	/// <summary>
	/// Stored by Initialize so the refresh dialog can re-run Initialize with the same callback. It
	/// is invoked after a successful shipping.
	/// </summary>
	private System.Action onflightBalloon;
	/// <summary>
	/// Raised after each successful pack with the packed cargo, whether the pack was paid with
	/// items or with crystals.
	/// </summary>
	public System.Action<BalloonCargoModel> OnPack;

	/// <summary>
	/// Created on the first shortage and kept afterwards. OnPackConflict closes it.
	/// </summary>
	private ShortageItemDialog shortageDialog;

	public UserProfileModel CurrentPlayer { get { return this.playerModel; } }

	/// <summary>
	/// 荷物の一覧
	/// </summary>
	/// <value>The cargos.</value>
	public List<BalloonCargoModel> CurrentCargos
	{
		get
		{
			// Null until the asynchronous load has finished.
			if (this.balloonModel == null)
			{
				return null;
			}
			return this.balloonModel.Cargos;
		}
	}

	private bool IsAllPacked
	{
		get
		{
			// No cargo list counts as not all packed, so the flight panel stays hidden.
			if (this.balloonModel.Cargos == null) return false;
			return this.balloonModel.Cargos.TrueForAll(m => m.IsPacked);
		}
	}

	/// <summary>
	/// フレンドからのヘルプが上限かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is friend help limit; otherwise, <c>false</c>.</value>
	private bool IsFriendHelpLimit
	{
		get
		{
			// Counts every cargo already flagged for friend help, including the selected one.
			// Example: with a maximum of 3 and three cargos flagged, the limit is reached and a
			// new friend request is refused.
			var cargos = this.balloonModel.Cargos.FindAll(m =>
				m.helpType == BalloonCargoModel.HelpType.FriendHelp
			);
			return Game.Evt.balloon.maxFriendHelpCount <= cargos.Count;
		}
	}

	/// <summary>
	/// 全域からのヘルプが上限かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is global help limit; otherwise, <c>false</c>.</value>
	private bool IsGlobalHelpLimit
	{
		get
		{
			// The same count as the friend limit, but for global help, compared against the
			// neighbor help maximum.
			var cargos = this.balloonModel.Cargos.FindAll(m =>
				m.helpType == BalloonCargoModel.HelpType.GlobalHelp
			);
			return Game.Evt.balloon.maxNeighborHelpCount <= cargos.Count;
		}
	}

	private void Start ()
	{
		var evt = EvtBalloon.Current;
		// Both event bounds are formatted as month/day hour:minute, e.g. 3/5 9:00.
		this.periodLabel.text = Localization.Format("BalloonView.Period",
		                                            evt.startAt.ToString("M/d H:mm"),
		                                            evt.endAt.ToString("M/d H:mm"));
		this.bannerLoader.LoadImage(evt.bannerPath, true);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(System.Action onFlightBalloon)
	{
		// Marks the screen as the player's own before loading, so InitializeView and
		// ShowMessageAndClose take the owner branches.
		this.isOwnBalloon = true;
		this.onflightBalloon = onFlightBalloon;
		// Shipping is wired here rather than in InitializeView, so only the own balloon gets a
		// shipping handler.
		this.detailView.onShippingButtonTap = OnShippingButtonTap;
		LoadingIcon.InstantiateTo(this.loadingIconPos, false, LoadingIcon.Type.Default);
		// Loads the player's balloon or creates one. The refresh prompt is checked before the view
		// is built. AddTo ties the subscription to this component's lifetime.
		BalloonModel.LoadOrCreate(Game.User)
			.Done(model =>
			{
				this.balloonModel = model;
				OpenRefreshDialog();
				InitializeView();

			})
			.Conflict(message =>
			{
				ShowMessageAndClose(message);
			})
			.AddTo(this);
	}

	/// <summary>
	/// ネイバー用の初期化
	/// </summary>
	/// <param name="userProfile">UserProfileModel</param>
	public void InitializeNeighbor(UserProfileModel userProfile)
	{
		this.playerModel = userProfile;
		this.neighborNameLabel.gameObject.SetActive(true);
		this.neighborNameLabel.text = UserDecorator.FamilyName(userProfile);
		this.balloonRewardDetail.gameObject.SetActive(false);
		LoadingIcon.InstantiateTo(this.loadingIconPos, false, LoadingIcon.Type.Default);
		// Loads the neighbor's balloon by user id. There is no refresh prompt on this path.
		Api.BalloonApi.Load(userProfile.Id)
			.Done(model =>
			{
				this.balloonModel = model;
				InitializeView();

			})
			.Conflict(message =>
			{
				ShowMessageAndClose(message);
			})
			.AddTo(this);
	}

	// 画面初期化
	private void InitializeView()
	{
		// Removes the loading icon that the initializers added.
		Util.DeleteAllChildren(this.loadingIconPos.transform);
		if (this.balloonModel.Cargos != null)
		{
			// Without a cargo list the grid is left untouched.
			GenerateCargoItems(this.balloonModel.Cargos);
		}

		// The detail panel must be initialized before UpdateView, because UpdateView reads the
		// model and owner flag stored here. A null selection gives the default state.
		this.detailView.Initialize(this.balloonModel, this.isOwnBalloon, this.playerModel);
		this.detailView.onPackButtonTap = PackCargo;
		this.detailView.onHelpButtonTap = RequestHelp;
		this.detailView.onChangeButtonTap = ChangeCargo;
		this.detailView.UpdateView(null, IsAllPacked);
		if (this.isOwnBalloon)
		{
			this.showKingTrendButton.gameObject.SetActive(true);
			this.showRewardButton.gameObject.SetActive(true);
			this.balloonRewardDetail.gameObject.SetActive(true);

			this.isBalloonFever = EvtBalloon.Current.IsFever;
			this.balloonRewardDetail.InitializeView(this.balloonModel.reward);

			// Once shipping has ended, the reward detail and the cargo grid are hidden and only
			// the shipped label remains.
			if (this.balloonModel.IsShippingEnd)
			{
				this.balloonRewardDetail.gameObject.SetActive(false);
				this.shipedLabel.enabled = true;
				this.grid.gameObject.SetActive(false);
			}
			else
			{
				this.shipedLabel.enabled = false;
			}
		}
		else
		{
			this.showKingTrendButton.gameObject.SetActive(false);
			this.showRewardButton.gameObject.SetActive(false);
			this.balloonRewardDetail.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 荷物一覧を生成
	/// </summary>
	/// <param name="models">List of CargoModels</param>
	private void GenerateCargoItems(List<BalloonCargoModel> models)
	{
		// Old items and grid children are cleared first, so a second call does not duplicate cargo
		// items. This happens, for example, after a refresh re-runs Initialize.
		this.cargoItems.Clear();
		Util.DeleteAllChildren(this.grid.transform);
		foreach (var m in models)
		{
			var cargoItem = Util.InstantiateTo<CargoItem>(this.grid.gameObject, this.cargoItemPrefab);
			// A remaining-time conflict on any item closes the screen like other common conflicts.
			cargoItem.onRemainingTimeConflict = ShowMessageAndClose;
			this.cargoItems.Add(cargoItem);
			if (this.isOwnBalloon)
			{
				// Own cargo items render one depth above this UI. Neighbor items instead get the
				// viewed player for friend checks.
				cargoItem.Initialize(m, this.BaseDepth + 1);
			}
			else
			{
				cargoItem.InitializeNeighbor(m, this.playerModel);
			}

			cargoItem.onTap = OnSelectCargo;
		}

		this.grid.Reposition();
	}

	/// <summary>
	/// 選択を解除します
	/// </summary>
	private void ResetSelecting()
	{
		// Assumes a cargo is selected. Every caller runs after an action on selectingCargo.
		this.selectingCargo.SetActiveSelectCursor(false);
		this.selectingCargo = null;
		// Returns the detail panel to its no-selection state. This shows the flight panel if the
		// last pack made every cargo packed.
		this.detailView.UpdateView(null, IsAllPacked);
	}

	private void GainCargoReward(BalloonModel.Point point)
	{
		// Money is always credited. The other points are only shown when they are positive.
		Game.User.Money += point.money;
		SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(Vector3.zero, point.money);
		// At home, rank and exp points go through IngameController. Elsewhere they appear as
		// pooling icons, and balloon points use the neighbor icon.
		if (SceneContext.IsHome)
		{
			if (point.balloonPoint > 0) SingletonBehaviour<IconLauncher>.Instance.CreateHomingBalloonPointIcon(Vector3.zero, point.balloonPoint);
			if (point.rankPoint > 0) IngameController.Instance.AddRankPoint(point.rankPoint, Vector3.zero, IconLauncher.Type.Homing);
			if (point.expPoint > 0) IngameController.Instance.AddExp(point.expPoint, Vector3.zero, IconLauncher.Type.Homing);
		}
		else
		{
			if (point.balloonPoint > 0) SingletonBehaviour<IconLauncher>.Instance.CreateHomingNeighborBalloonPointIcon(Vector3.zero, point.balloonPoint);
			if (point.rankPoint > 0) SingletonBehaviour<IconLauncher>.Instance.CreatePoolingRankIcon(Vector3.zero, point.rankPoint);
			if (point.expPoint > 0) SingletonBehaviour<IconLauncher>.Instance.CreatePoolingExpIcon(Vector3.zero, point.expPoint);
		}
	}

	private void ShowMessageAndClose(string message)
	{
		// The screen stays open until the OK dialog disappears.
		var dialog = ConfirmWindow.GenerateOK(message);
		dialog.OnDisappeared = () =>
		{
			// If the event has ended while the own balloon is shown, the reward list is pushed and
			// this UI is removed. Otherwise the whole base UI is closed.
			if (this.isOwnBalloon && !EvtBalloon.Current.IsActive)
			{
				ShowReward();
				this.navigation.RemoveUI(this);
			}
			else
			{
				this.navigation.BaseUI.Close();
			}
		};
	}

	private void OpenButlerConflictDialog(string message)
	{
		AvatarConfirmWindow.GenerateOKAsButler(message);
	}

	/// <summary>
	/// 荷物を梱包する
	/// </summary>
	private void PackCargo()
	{
		// Requires a selected cargo. The detail panel disables its pack button while nothing is
		// selected.
		var cargoModel = this.selectingCargo.Model;
		var itemModel = Game.User.Items.FindByMstID(cargoModel.MstItem.Id);
		// Enough held items packs directly; otherwise the shortage dialog offers crystals.
		// Example: holding 3 of an item a cargo needs 5 of goes to PackByCrystal.
		if (itemModel.IsEnough(cargoModel.amount))
		{
			PackByItem(itemModel);
		}
		else
		{
			PackByCrystal(itemModel);
		}
	}

	private void PackByItem(ItemModel itemModel)
	{
		var cargoModel = this.selectingCargo.Model;
		// The lock stays until OnPackSuccess or OnPackConflict unlocks it.
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

		cargoModel.Pack(SceneContext.IsHome,
			p =>
			{
				// Packer details are stored before OnPackSuccess so the refreshed item views show
				// them. OnPack is raised last, after the selection has been cleared.
				cargoModel.packedUserId = Game.User.Id;
				cargoModel.packedUserName = Game.User.Nickname;
				OnPackSuccess(p, itemModel);
				// 外部で Pioneer 用ボタンの変更を行うためのアクション.
				if (OnPack != null) OnPack(cargoModel);
			},
			c =>
			{
				OnPackConflict(c);
			});
	}

	private void PackByCrystal(ItemModel itemModel)
	{
		var cargoModel = this.selectingCargo.Model;
		// 梱包素材不足ダイアログの表示
		var shortageItem = new Dictionary<ItemModel, int>();
		// Gives the shortage dialog the full required amount of the one item.
		shortageItem.Add(itemModel, cargoModel.amount);

		if (this.shortageDialog == null)
		{
			this.shortageDialog = ShortageItemDialog.GenerateYesNo(
				Localization.Get("CargoView.UseDiamondWindow.NoticeMessage"),
				shortageItem, string.Empty);
			this.shortageDialog.onUseCrystal = (System.Action<int, Vector3> applyMethod) =>
			{
				// Locks before the crystal pack request. OnPackSuccess or OnPackConflict unlocks
				// it.
				SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
				cargoModel.AlchemizePack(SceneContext.IsHome,
				                         p =>
				                         {
						// applyMethod receives the crystal amount the dialog computed, and only
						// after the server accepts the pack.
						applyMethod(this.shortageDialog.NeedCrystalAmount, Vector3.zero);
						cargoModel.packedUserId = Game.User.Id;
						cargoModel.packedUserName = Game.User.Nickname;
						OnPackSuccess(p, itemModel);
						// 外部で Pioneer 用ボタンの変更を行うためのアクション.
						if (OnPack != null) OnPack(cargoModel);
					},
					c =>
					{
						OnPackConflict(c);
					});
			};
		}
	}

	private void OpenRefreshDialog()
	{
		// Prompts only when the remaining ship count was reset and the stored record says the
		// prompt is due.
		if (this.balloonModel.IsResetedShipRemainCount &&
				BalloonStorage.ShouldShowRefreshing(this.balloonModel))
		{
			var message = Localization.Get("UI.Ingame.Event.Balloon.BalloonRefreshConfirmWindow.DescriptionLabel");
			var dialog = ConfirmWindow.GenerateYesNo(message, "BalloonRefreshConfirmWindow");
			dialog.onOK = delegate(ConfirmWindow confirm)
				{
					// On OK, the balloon is refreshed on the server and the whole screen reloads
					// through Initialize.
					this.balloonModel.Refresh()
						.WithLock(UIManager.LockType.Transparent)
						.Done(_ =>
					{
						Initialize(this.onflightBalloon);
					})
						.Conflict(messageStr =>
					{
						ShowMessageAndClose(messageStr);
					});
				};

			// The id is read now, so the record uses the balloon shown in the dialog even if a
			// reload replaces the model. It is recorded however the dialog closes.
			var recordBalloonId = this.balloonModel.id.Value;
			dialog.OnDisappeared = () =>
			{
				BalloonStorage.Record(recordBalloonId);
			};
		}
	}

	private void OnPackSuccess(BalloonModel.Point point, ItemModel item)
	{
		// Releases the lock taken by PackByItem or by the crystal handler.
		SingletonBehaviour<UIManager>.Instance.Unlock();
		// Removes the cargo's required amount from the held item. This reads selectingCargo, so it
		// must run before ResetSelecting clears it.
		item.DecreaseAmount(this.selectingCargo.Model.amount);
		this.selectingCargo.Model.PackedUserName = Game.User.Nickname;
		GainCargoReward(point);

		// Every item is refreshed, not just the packed one.
		for (var i = 0; i < this.cargoItems.Count; i++)
		{
			this.cargoItems[i].UpdateView();
		}
		ResetSelecting();

		// The count is taken after this pack. Example: 6 cargos with 5 packed passes 1.
		var notPackedCount = this.balloonModel.Cargos.FindAll(cargo => !cargo.IsPacked).Count;
		BalloonManager.Instance.RefreshBalloonModelByCargoPack(notPackedCount);
	}

	private void OnPackConflict(BalloonCargoModel.Conflict conflict)
	{
		SingletonBehaviour<UIManager>.Instance.Unlock();
		// Common conflicts close the screen. Other conflicts show a message, refresh the selected
		// item and clear the selection so the player can pick again.
		if (conflict.IsCommon)
		{
			ShowMessageAndClose(conflict.message);
		}
		else
		{
			ConfirmWindow.GenerateOK(conflict.message);
			this.selectingCargo.UpdateView();
			ResetSelecting();
		}
		// Any open shortage dialog is closed on both branches.
		if (this.shortageDialog != null)
		{
			this.shortageDialog.Close();
		}
	}

	/// <summary>
	/// 梱包する荷物の選択
	/// </summary>
	private void OnSelectCargo(CargoItem cargo)
	{
		// Only the previous cursor is turned off here.
		if (this.selectingCargo != null)
		{
			this.selectingCargo.SetActiveSelectCursor(false);
		}

		this.selectingCargo = cargo;
		// Passing false for isAllPacked keeps the cargo details shown instead of the flight panel.
		this.detailView.UpdateView(this.selectingCargo.Model, false);
	}

	/// <summary>
	/// 救助依頼を出す
	/// </summary>
	/// <param name="helpType">Help type.</param>
	private void RequestHelp(BalloonCargoModel.HelpType helpType)
	{
		//現在と同じアイコンを選択した場合、NoHelpの指定として処理を渡す
		var cargo = this.selectingCargo.Model;
		// Choosing the help type the cargo already has cancels it. Example: FriendHelp tapped on a
		// FriendHelp cargo becomes NoHelp, which is never limited.
		if (cargo.helpType == helpType)
		{
			helpType = BalloonCargoModel.HelpType.NoHelp;
		}

		// The limit counts cargos already holding the requested type. Switching a cargo from
		// global to friend help is therefore checked against the friend count alone.
		var isLimit = IsHelpLimit(helpType);
		if (isLimit)
		{
			ConfirmWindow.GenerateOK(Localization.Get("BalloonView.Popup.RequestHelpLimit"));
		}
		else
		{
				SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
			this.selectingCargo.Model.Help(helpType,
				() =>
				{
					// On success the selection is kept and the panel is redrawn with the new help
					// type.
					SingletonBehaviour<UIManager>.Instance.Unlock();
					this.selectingCargo.UpdateView();
					this.detailView.UpdateView(this.selectingCargo.Model, false);
				},
				c =>
				{
					SingletonBehaviour<UIManager>.Instance.Unlock();
					if (c.IsCommon)
					{
						ShowMessageAndClose(c.message);
					}
					else
					{
						ConfirmWindow.GenerateOK(c.message);
						this.selectingCargo.UpdateView();
						ResetSelecting();
					}
				});
		}
	}

	/// <summary>
	/// 救助依頼の上限に達しているかどうか
	/// </summary>
	/// <returns><c>true</c> if is help limit; otherwise, <c>false</c>.</returns>
	/// <param name="help">Help.</param>
	private bool IsHelpLimit(BalloonCargoModel.HelpType help)
	{
		// NoHelp and any unlisted type are never limited.
		switch(help)
		{
			case BalloonCargoModel.HelpType.NoHelp:
				return false;

			case BalloonCargoModel.HelpType.FriendHelp:
				return IsFriendHelpLimit;

			case BalloonCargoModel.HelpType.GlobalHelp:
				return IsGlobalHelpLimit;

			default:
				return false;
		}
	}

	/// <summary>
	/// 国王の目撃情報
	/// </summary>
	private void ShowKingTrend()
	{
		// The king trend view is generated once and reused. Each tap pushes it again and
		// re-initializes it with the current trends.
		if (this.kingTrendView == null)
		{
			this.kingTrendView = SingletonBehaviour<UIManager>.Instance.GenerateUI<KingTrendView>("KingTrendView");
		}

		this.navigation.BaseUI.AddChild(this.kingTrendView);
		this.navigation.PushUI(this.kingTrendView);
		this.kingTrendView.Initialize(Game.Evt.balloon.kingTrends);
	}

	/// <summary>
	/// 報酬表示
	/// </summary>
	private void ShowReward()
	{
		// Reused like the king trend view. ShowMessageAndClose also calls this when the event has
		// ended.
		if (this.balloonRewardView == null)
		{
			this.balloonRewardView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardView>("BalloonRewardView");
		}
		this.navigation.BaseUI.AddChild(this.balloonRewardView);
		this.navigation.PushUI(this.balloonRewardView);
		this.balloonRewardView.Initialize();
	}

	private void GainBalloonReward()
	{
		// Pays the balloon's overall reward after shipping, while GainCargoReward pays a single
		// cargo's points.
		var point = this.balloonModel.reward;
		Game.User.Money += point.money;
		SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(Vector3.zero, point.money);
		var evt = EvtBalloon.Current;
		// Balloon points are multiplied by the fever magnification, rounded up, and then the king
		// trend bonus is added. Example: 7 points at 1.5 gives 10.5, rounded to 11, plus
		// GetTotalKingTrend(7). Without fever the multiplier is 1.
		var magnification = evt.IsFever ? evt.CurrentFever.magnification : 1f;
		SingletonBehaviour<IconLauncher>.Instance.CreateHomingBalloonPointIcon(Vector3.zero,
			(int)System.Math.Ceiling((double)((point.balloonPoint) * magnification)) + evt.GetTotalKingTrend(point.balloonPoint));
		IngameController.Instance.AddExp(point.expPoint, Vector3.zero, IconLauncher.Type.Homing);
		IngameController.Instance.AddRankPoint(point.rankPoint, Vector3.zero, IconLauncher.Type.Homing);
	}

	private void OnShippingButtonTap()
	{
		var isFever = EvtBalloon.Current.IsFever;
		// Updates the reward detail's fever display before the state comparison.
		this.balloonRewardDetail.UpdateFeverView(this.balloonModel.reward);
		// A fever that started or ended since the last check only shows a notice and returns. The
		// player must tap again to ship, now with the updated state.
		if (!this.isBalloonFever && isFever)
		{
			this.isBalloonFever = true;
			OpenButlerConflictDialog(Localization.Get("BalloonView.Fever.Start.Messsage"));
			return;
		}
		if (this.isBalloonFever && !isFever)
		{
			this.isBalloonFever = false;
			OpenButlerConflictDialog(Localization.Get("BalloonView.Fever.End.Messsage"));
			return;
		}
		// Disables the shipping button so no second request starts while this one is pending.
		this.detailView.ShippingButtonActive(false);
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
		this.balloonModel.Shipping()
			.WithLock(UIManager.LockType.Transparent)
			.Done(
				p =>
				{
					// On success the reward is paid, the caller's callback runs, the screen closes
					// and the balloon manager refreshes its state.
					GainBalloonReward();
					if (onflightBalloon != null) onflightBalloon();
					this.navigation.BaseUI.Close();
					BalloonManager.Instance.SlideOutSummaryPanel();
					BalloonManager.Instance.RefreshBalloonModel();
				}).Conflict(str =>
				{
					ShowMessageAndClose(str);
				});
	}

	private void ChangeCargo()
	{
		// Redraw runs only after the player confirms.
		var dialog = ConfirmWindow.GenerateYesNo(Localization.Get("BalloonView.ChangeCargo"));
		dialog.onOK = delegate(ConfirmWindow confirm)
		{
			SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
			this.selectingCargo.Model.Redraw(
				() =>
				{
					SingletonBehaviour<UIManager>.Instance.Unlock();
					// The selected cargo has been replaced, so its remaining time is regenerated
					// before the view is redrawn and the selection cleared.
					this.selectingCargo.GenerateRemainingTime();
					this.selectingCargo.UpdateView();
					ResetSelecting();
				},
				message =>
				{
					SingletonBehaviour<UIManager>.Instance.Unlock();
					ShowMessageAndClose(message);
				});
		};
	}

	/// <summary>
	/// 国王の目撃情報ボタン
	/// </summary>
	public void OnShowKingTrendButton()
	{
		ShowKingTrend();
	}

	/// <summary>
	/// 報酬一覧ボタン
	/// </summary>
	public void OnShowRewardButton()
	{
		ShowReward();
	}

	public void OnBannerTap()
	{
		var evt = EvtBalloon.Current;
		// Opens the event's web page.
		Application.OpenURL(evt.webUrl);
	}
}
