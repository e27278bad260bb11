/*
 * Window that lists a harbor's costume lineup for purchase with crystals or items, with a
 * countdown until the ship leaves. Initialize fetches harbor data from the server, then builds the
 * grid, starts the RemainingCounter and shows campaign info. A tap selects an item and opens a
 * colour picker, a long press opens a recipe popup, and pressing another apparel clears the
 * selection. currentItem is the shared selection that purchase, reset and success handlers rely
 * on. After a purchase, the window leaves once every lineup entry is sold out or owned.
 */
using System;
using System.Linq;
using UnityEngine;
using Model;
using UniPromise;
using UniRx;

/// <summary>ハーバーウィンドウ</summary>
public class HarborWindow : WindowUI
{
	/// <summary>
	/// Vertical offset given to the colour picker relative to the tapped item.
	/// </summary>
	private const float ColorPickerPosY = 60;
	[SerializeField]
	private UILabel timerLabel;
	[SerializeField]
	private Prefab itemPrefab; // ハーバーアイテムのプレハブ
	[SerializeField]
	private Prefab detailUIPrefab; // カタログアイテム詳細UIのプレハブ
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIButton purchaseButton;
	[SerializeField]
	private HarborPurchaseDetail purchaseDetail;
	[SerializeField]
	private GameObject loadingIconPos;
	[SerializeField]
	private GameObject detailUIRoot;
	[SerializeField]
	private GameObject campaignObj;
	[SerializeField]
	private UILabel campaignDateLabel;
	[SerializeField]
	private UISprite areaBackground;
	[SerializeField]
	private ApparelPressDetector[] pressDetectors;
	[SerializeField]
	string decideButtonSE = "se_common_decide";

	private HarborItem currentItem;
	private HarborModel harbor;
	private RemainingCounter counter;
	private CostumeColorPicker colorPicker;
	private ProduceDetailUI detailUI;
	private MstCostumeColor currentCostumeColor;
	private Action onLeaveListener;

	/// <summary>開いた</summary>
	public override void Open (bool animation)
	{
		base.Open (animation);

		// Purchasing stays disabled until SelectItem enables it.
		purchaseButton.isEnabled = false;

		// The icon is removed in Initialize's server callback by deleting every child of this
		// anchor.
		LoadingIcon.InstantiateTo(loadingIconPos);
	}

	/// <summary>閉じた</summary>
	public override void Close (bool animation)
	{
		base.Close (animation);
		// Stops the countdown so it no longer updates the label or triggers leaving after the
		// window closes.
		if(counter != null) {
			RemainingTimeExecuter.StopTimer(counter);
		}
		CloseCostumeDetailUI();
	}

	/// <summary>初期化</summary>
	public void Initialize (HarborModel harbor, Action OnLeave)
	{
		this.harbor = harbor;
		this.onLeaveListener = OnLeave;

		// Pressing any apparel outside the catalog clears the current selection through
		// OnPressOther.
		foreach (var pressDetector in pressDetectors) {
			pressDetector.onPressed = this.OnPressOther;
		}

		// サーバーから情報取得、通信が終わるとまたハーバー商品とログアウト時間が表示される
		harbor.Update().Done (h => {
			Util.DeleteAllChildren (loadingIconPos.transform);
			SetRemainingTimer();
			GenerateHarborItems();
			UpdateLeaveTimeLabel();
			UpdateCampaignView();
		}).AddTo(this);
	}

	private void SetRemainingTimer ()
	{
		// Any earlier counter is stopped so calling this again never runs two timers.
		if (counter != null) {
			RemainingTimeExecuter.StopTimer (counter);
		}
		counter = new RemainingCounter ();
		// Counts from the current game time to the harbor's leave time, updating the label on each
		// tick.
		counter.Initialize (GameTime.Now, harbor.LeaveTime ());
		counter.OnProgress = UpdateLeaveTimeLabel;
		counter.OnCompleted = OnTimerCompleted;
		RemainingTimeExecuter.StartTimer (counter);
	}

	private void GenerateHarborItems ()
	{
		CostumeItemCollection costumes = Game.User.Costumes;
		for (int costumeCount = harbor.Lineups.Count, i = 0; i < costumeCount; i++) {
			CostumePatternLineupModel costumePattern = harbor.Lineups [i];

			HarborItem viewItem = itemPrefab.InstantiateTo<HarborItem> (grid.transform);
			ItemModel afforded = Game.User.Items.FindByMstID (costumePattern.mstItemId);

			// Example: index 7 gives a 0007_ prefix, so names sort in lineup order even past index
			// 9.
			viewItem.gameObject.name = string.Format ("{0:D4}_{1}", i, viewItem.gameObject.name);							// ハーバーのカタログの並び順
			viewItem.Initialize (costumePattern, GetCostumeItemModel (costumes, costumePattern));

			viewItem.onTap = OnTapItem;
			viewItem.onPressUp = () => {
				// ハーバーのカタログの詳細ウィンドウ2種を閉じる
				CloseCostumeDetailUI();
				CloseCostumeDetailView();
			};
			viewItem.onDrag = () => {
				// ハーバーのカタログの詳細ウィンドウ2種を閉じる
				CloseCostumeDetailUI();
				CloseCostumeDetailView();
			};
			viewItem.onLongPress = OnLongPressItem;
			// An entry is sold out if the server flags it or the user already owns at least one;
			// the owned lookup must not return null.
			viewItem.SetSoldOut (costumePattern.soldout || afforded.amount > 0);
		}
		// The grid is repositioned once, after all items are added.
		grid.repositionNow = true;
		scrollView.UpdatePosition ();
	}

	private CostumeItemModel GetCostumeItemModel (CostumeItemCollection collection, CostumePatternLineupModel costumePattern)
	{
		MstCostume mstCostume = MstCostume.FindByPatternID (costumePattern.mstItemId);
		return collection.FindByMstCostume (mstCostume);
	}

	/// <summary> 残り時間のテキストを更新 </summary>
	private void UpdateLeaveTimeLabel()
	{
		if (counter == null) {
			return;
		}
		string time = GameTimeHelper.GetTimeText (counter.RemainSeconds, false);
		timerLabel.text = Localization.Format ("HarborWindow.Label2", time);
	}

	private void UpdateCampaignView()
	{
		if (harbor.IsCampaign) {
			campaignObj.SetActive(true);
			string format = Localization.Get("HarborWindow.Campaign.EndAt.Format");
			// The end date is formatted with a format string taken from localization.
			campaignDateLabel.text = harbor.Evt.endAt.ToString(format);
		}
		else {
			campaignObj.SetActive(false);
		}
	}

	/// <summary> 残り時間が終了 </summary>
	private void OnTimerCompleted()
	{
		timerLabel.text = Localization.Get("HarborWindow.Label2.Completed");
		// Leaving is deferred until the window disappears, and the purchase path may clear it.
		OnDisappeared = Leave;
	}

	// カタログアイテムタップ時のメソッド
	private void OnTapItem (HarborItem viewItem)
	{
		// 既にコスチューム詳細UIが開かれていて、それがタップされた場合は終了
		if (currentItem == viewItem && colorPicker != null) {
			// Tapping the selected item again while its picker exists deselects it instead of
			// reopening the picker.
			ResetSelect ();
			CloseCostumeDetailUI();
			return;
		}

		CloseCostumeDetailUI();
		OpenCostumeDetailUI (viewItem);
	}

	// コスチューム詳細UIを開く
	private void OpenCostumeDetailUI (HarborItem viewItem)
	{
		SelectItem (viewItem);
		var costume = MstCostume.FindByPatternID(viewItem.Model.mstItemId);
		var costumeItem = Game.User.Costumes.FindByMstCostume(costume);
		colorPicker = UIManager.Instance.GenerateUI<CostumeColorPicker>();
		colorPicker.Initialize (costumeItem, scrollView.panel, viewItem, null);
		colorPicker.offset = new Vector2 (0.0f, ColorPickerPosY);
		colorPicker.OnColorSelected = OnSelectCostumeColor;
		colorPicker.ResetSelectColor();
		colorPicker.Open ();
	}

	private void SelectItem (HarborItem viewItem)
	{
		// Only a different previous item loses its frame, so reselecting the same item keeps its
		// frame on.
		if (currentItem != null && currentItem != viewItem) {
			currentItem.SetCheckFrame (false);
		}
		currentItem = viewItem;
		currentItem.SetCheckFrame (true);
		purchaseDetail.SelectItem (viewItem);
		purchaseButton.isEnabled = true;
	}

	private void OnLongPressItem (HarborItem viewItem)
	{
		CloseCostumeDetailUI ();
		OpenCostumeDetailView (viewItem);
	}

	private void OnSelectCostumeColor(MstCostume mstCostume, MstCostumeColor mstCostumeColor)
	{
		// Picking the same colour twice clears it and closes the mannequin; picking another colour
		// previews it on the mannequin.
		if (currentCostumeColor == mstCostumeColor) {
			currentCostumeColor = null;
			colorPicker.CloseMannequinPanel();
			colorPicker.ResetSelectColor();
		} else {
			currentCostumeColor = mstCostumeColor;
			colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
		}
	}

	// コスチューム(素材)詳細UIを開く
	private void OpenCostumeDetailView (HarborItem viewItem)
	{
		// Only one recipe popup exists at a time; CloseCostumeDetailView clears it.
		if (detailUI != null) {
			return;
		}

		var costume = MstCostume.FindByPatternID (viewItem.Model.MstItem.Id);
		MstItemRecipe mstItemRecipe = MstItemRecipe.FindByMstCostumeId (costume.Id);
		detailUI = detailUIPrefab.InstantiateTo<ProduceDetailUI>(detailUIRoot.transform);
		detailUI.Initialize (mstItemRecipe);
		// Example: an item in the lower half of the screen (screen y below half the height) gets
		// the popup 180 units above it in its local space; otherwise 180 below.
		float offsetY = UIManager.WorldToScreenPoint (viewItem.transform.position).y < Screen.height * 0.5f ? 180 : -180;
		detailUI.transform.position = viewItem.transform.TransformPoint(new Vector3(0f, offsetY));
	}

	// コスチューム(素材)詳細UIを閉じる
	private void CloseCostumeDetailView ()
	{
		detailUI = null;
		Util.DeleteAllChildren (detailUIRoot.transform);
	}

	private void TryPurchase (bool isSkillFulCostume)
	{
		CostumePatternLineupModel model = currentItem.Model;

		// Crystal trades go through a confirmation window, and other trades spend recipe
		// ingredients.
		if (model.IsCrystalTrade) {
			PurchaseByCrystal (isSkillFulCostume);
		} else {
			PurchaseByItem();
		}
	}

	// 交換する
	// クリスタルを使って購入
	private void PurchaseByCrystal(bool isSkillFulCostume)
	{
		MstCostume mstCostume = MstCostume.FindByPatternID(currentItem.Model.MstItem.Id);		// コスチューム
		var crystalRequestConfirm = UIManager.Instance.PresentUI<CommonIconCrystalRequestConfirmWindow> ();
		CrystalRequest crystal = new CrystalRequest (Game.User, currentItem.Model.NeedCrystal);
		// When the user charges crystals from this request, the current item is selected again to
		// refresh the purchase detail.
		crystal.OnChargeObservable.Subscribe (_ => {
			SelectItem (currentItem);
		});

		string msg1 = Localization.Get("Shop.UseDiamondWindow.Message");
		// The second message appears only when isSkillFulCostume is false.
		string msg2 = !isSkillFulCostume ? Localization.Get("Shop.UseDiamondWindow.SkillPoor.Message") : null;

		crystalRequestConfirm.Initialize(crystal, currentItem.Model.MstItem.ImagePath, msg1, msg2);
		crystalRequestConfirm.SetCostumePatternBgIcon(CostumeItemModel.ExtractGenderIconPath(mstCostume.ThumbnailPath(null)));

		crystalRequestConfirm.onOK = delegate (ConfirmWindow w) {
			SoundManager.Instance.PlaySound(decideButtonSE, 0);
			// On server success, the crystal request is executed and OnPurchaseSuccess receives
			// the operational time; conflicts show the server message.
			harbor.TradeByCrystal(currentItem.Model)
				.WithLock(UIManager.LockType.Transparent)
				.Done(_ => {
					crystal.Execute();
				})
				.Done(operationalAt => OnPurchaseSuccess(operationalAt))
				.Conflict (msg => ConfirmWindow.GenerateOK (msg))
				.AddTo (this);
		};
	}

	// クリスタルを使って購入
	// ハーバー以外(リトライボタン等)から購入で使用
	private void PurchaseByCrystal(Action<int, Vector3> applyMethod, int needCrystal)
	{
		// Used by the shortage dialog: after server success it passes the needed crystal amount
		// and a zero vector to the dialog's method, then runs the normal success path.
		harbor.TradeByCrystal(currentItem.Model)
			.WithLock(UIManager.LockType.Transparent)
			.Done(operationalAt => {
				applyMethod(needCrystal, Vector3.zero);
				OnPurchaseSuccess(operationalAt);
			})
			.Conflict (msg => ConfirmWindow.GenerateOK (msg))
			.AddTo (this);
	}

	// アイテムを使って購入
	private void PurchaseByItem()
	{
		CostumePatternLineupModel model = currentItem.Model;
		// Trades directly if the user has enough crystals and items; otherwise the shortage dialog
		// offers paying with crystals.
		if (model.IsTradable(Game.User.Crystal, Game.User.Items)) {
			SoundManager.Instance.PlaySound(decideButtonSE, 0);
			harbor.Trade (model)
				.WithLock (UIManager.LockType.Transparent)
				.Done (OnPurchaseSuccess)
				.Conflict (msg => ConfirmWindow.GenerateOK (msg))
				.AddTo (this);
		}
		else {
			OpenShortageDialog(model);
		}
	}

	private void OpenShortageDialog(CostumePatternLineupModel model)
	{ 
		string desc = Localization.Get ("ShortageItemDialog.Notice");
		string yes = Localization.Get ("Harbor.ShortageItemDialog.OK");
		string no = Localization.Get ("Harbor.ShortageItemDialog.Cancel");

		ShortageItemDialog dialog = ShortageItemDialog.Generate(desc, yes, no, model.MstItemRecipe, string.Empty);

		dialog.onUseCrystal = (applyMethod) => PurchaseByCrystal(applyMethod, dialog.NeedCrystalAmount);
	}

	private void OnPurchaseSuccess(GameTime operationalAt)
	{
		CostumePatternLineupModel model = currentItem.Model;																// ラインナップ情報
		// The item is added locally right away, with no refetch from the server.
		Game.User.Items.ObtainItem (model.mstItemId, 1);
		// ResetSelect runs before currentItem is cleared, because it reads currentItem.
		ResetSelect();
		currentItem.SetSoldOut(true);

		currentItem = null;
		purchaseDetail.ClearItem ();

		foreach (MstItemRecipeIngredient ingredient in model.MstItemRecipe.Ingredients) {
			ItemModel userItem = Game.User.Items.FindByMstID (ingredient.MstItemId);
			// Example: 5 needed and 3 held pays 3, so the local amount never goes negative.
			int payAmount = Mathf.Clamp (ingredient.Amount, 0, userItem.amount);
			userItem.DecreaseAmount (payAmount);
		}

		// The ship counts as empty when every lineup entry is sold out or owned; then the timer's
		// deferred leave is cleared and the window leaves at once.
		bool shipIsEmpty = harbor.Lineups.TrueForAll (lineup => lineup.soldout || Game.User.Items.FindByMstID (lineup.mstItemId).amount > 0);
		if (shipIsEmpty) {
			OnDisappeared = null;
			Leave ();
		}
	}

	private void ResetSelect ()
	{
		// Requires a selected item; OnPressOther and OnPurchaseSuccess call this only while
		// currentItem is set.
		currentItem.SetCheckFrame (false);
		CloseCostumeDetailUI();
		purchaseDetail.ClearItem ();
		purchaseButton.isEnabled = false;
	}

	private void Leave ()
	{
		if (onLeaveListener != null) {
			// ヘッダとフッタを元に戻す
			onLeaveListener ();
		}
		base.Close();
	}

	// コスチューム詳細UIを閉じる
	private void CloseCostumeDetailUI ()
	{
		if (colorPicker != null) {
			colorPicker.Close();
		}
		currentCostumeColor = null;
	}

	private void OnPressOther (ApparelPressDetector detector, bool isPressed)
	{
		// 他のアパレルをタップすると解除
		if (currentItem == null) {
			return;
		}
		ResetSelect();
	}

	/// <summary> 出航ボタン </summary>
	public void OnLeaveButton()
	{
		var confirm = ConfirmWindow.GenerateYesNo(Localization.Get("Harbor.ConfirmWindow.Leave"));
		UnityEngine.Object.Destroy(confirm.OkButton.GetComponent<UIButtonSe>());
		confirm.onOK = c => {
			// OnDisappeared is cleared so the timer's deferred Leave cannot run a second time.
			harbor.ShipForceLeave();
			OnDisappeared = null;
			Leave ();
		};;
	}

	public void OnPurchaseButton()
	{
		if (currentItem == null) {
			return;
		}
		// The skill check against the current workers only changes the crystal confirmation
		// message.
		TryPurchase(currentItem.Model.IsSkillFulCostume(AvatarManager.Instance.Workers));
	}
}
