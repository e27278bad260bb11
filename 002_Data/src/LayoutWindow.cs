/*
 * Lists the player's saved layouts as a horizontal row of slots and handles choosing, copying,
 * renaming, expanding, first-saving, editing and activating them. Each rebuild deletes the grid's
 * children, creates one item per slot number, and wires each item's click callbacks back to this
 * window's handlers. The handlers share selectedModel and oprStatus, and UpdateButtons reads both
 * to decide which button groups are visible. Server calls go through IngameController.Layout
 * promises, and their Done callbacks run UpdateView, UpdateButtons and scroll repositioning in
 * that order. The scroll position is kept in a static field, so it survives between window
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniPromise;

/// <summary>
/// レイアウト保管窓
/// </summary>
public class LayoutWindow : WindowUI
{
	#region Enum
	/// <summary>
	/// レイアウトのタップイベントの整合性を保つため<br/>
	/// 操作状況の列挙
	/// </summary>
	public enum OperationStatus
	{
		NotSelected,
		Selected,
		Copying,
	}
	#endregion

	[SerializeField] GameObject buttons;
	[SerializeField] GameObject copyCancelButton;
	[SerializeField] GameObject firstSaveButton;
	[SerializeField] Prefab layoutItem;
	[SerializeField] UIGrid grid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UISprite scrollBackground;
	[SerializeField] UIButton copyButton;
	[SerializeField] UIButton activateButton;

	List<LayoutItem> layoutItems = new List<LayoutItem>();
	/// <summary>
	/// Stays null until a layout is chosen. The edit, use, copy and first-save handlers read it
	/// without a null check; their buttons are shown only when UpdateButtons sees the Selected
	/// state.
	/// </summary>
	Model.LayoutModel selectedModel;
	OperationStatus oprStatus;

	/// <summary>
	/// スクロールViewの横位置<br/>
	/// 窓が閉じても保存しておく
	/// </summary>
	static float scrollHorizontalPosition;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Restores the scroll position that Close saved, before any items are built.
		this.scrollView.horizontalScrollBar.value = scrollHorizontalPosition;
		this.oprStatus = OperationStatus.NotSelected;
		// Turned off while this window is open; OnDisappear turns it back on.
		SingletonBehaviour<TutorialManager>.Instance.ActiveSupplemental = false;
		this.LoadLayout();
	}

	/// <summary>
	/// 指定レイアウトが選択された状態で初期化
	/// </summary>
	/// <param name="editTarget"></param>
	public void InitializeFromEdit(Model.LayoutModel editTarget)
	{
		this.scrollView.horizontalScrollBar.value = scrollHorizontalPosition;
		this.oprStatus = OperationStatus.Selected;
		SingletonBehaviour<TutorialManager>.Instance.ActiveSupplemental = false;
		this.selectedModel = editTarget;
		// Rebuilds from the Layouts already held by IngameController.Layout instead of calling
		// LoadLayout, so the given layout is marked straight away.
		this.UpdateView();
		this.UpdateButtons();
		// 指定したレイアウトの番号まで飛ぶ
		this.scrollView.UpdatePosition();
	}

	protected override void OnDisappear()
	{
		base.OnDisappear();
		SingletonBehaviour<TutorialManager>.Instance.ActiveSupplemental = true;
	}

	protected override void OnAppear()
	{
		base.OnAppear();

		// Only when local data exists does a confirmation window open. Both its restart path and
		// its close button close this window as well.
		if (!IngameController.Layout.existLocalData)
		{
			return;
		}

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LayoutConfirmWindow>();
		window.Initialize();
		window.onRestart = () =>
		{
			this.Close();
		};
		window.OnCloseButton = () =>
		{
			this.Close();
		};
	}

	/// <summary>
	/// レイアウトの取得
	/// </summary>
	void LoadLayout()
	{
		// The Done callbacks run in the order they are chained: the items are built first, then
		// the buttons read the new state, then the scroll view is positioned over the rebuilt
		// grid.
		IngameController.Layout.LoadLayouts()
			.WithLock(UIManager.LockType.Icon)
			.Done(_ => { this.UpdateView(); })
			.Done(_ => { this.UpdateButtons(); })
			.Done(_ => { this.scrollView.UpdatePosition(); })
			.Conflict(msg => { ConfirmWindow.GenerateOK(msg); })
			.AddTo(this);
	}


	/// <summary>
	/// 表示更新
	/// </summary>
	void UpdateView()
	{
		// レイアウトを全て削除
		Util.DeleteAllChildren(this.grid.transform);
		// Emptied along with the grid, because OnOwnedItemClicked and OnCopyButtonClicked walk
		// this list by index.
		this.layoutItems.Clear();

		// リサイズ途中の背景が見えないように非表示にする
		this.scrollBackground.gameObject.SetActive(false);

		// レイアウトを新規で生成
		int count = this.GenerateItem();

		// グリッドサイズの更新
		this.grid.repositionNow = true;
		// The grid is laid out before the background is sized. For example, a cellWidth of 200.5
		// with 6 slots gives a background width of ceil(1203) = 1203.
		this.grid.Reposition();

		// 背景サイズの再設定
		this.scrollBackground.width = Mathf.CeilToInt(this.grid.cellWidth * count);

		// 背景復帰
		this.scrollBackground.gameObject.SetActive(true);
	}

	/// <summary>
	/// ボタンの表示切替
	/// </summary>
	void UpdateButtons()
	{
		// 初回レイアウトの保管が済んでいるか？
		bool isFirstSaved = IngameController.Layout.Layouts.Find(l => !l.IsDummy) != null;

		// Copyボタンの有効判定
		if (this.selectedModel != null)
		{
			// When nothing is selected, the enabled state of the copy and use buttons is left as
			// it was.
			this.copyButton.isEnabled = !this.selectedModel.IsDummy;
		}

		// Useボタンの有効判定
		if (this.selectedModel != null)
		{
			this.activateButton.isEnabled = !this.selectedModel.IsDummy && !this.selectedModel.Active;
		}

		// 各ボタンの表示判定
		this.buttons.SetActive(isFirstSaved && this.oprStatus == OperationStatus.Selected);
		// Exactly one of the action group and the first-save button can show, and only in the
		// Selected state. Before any non-dummy layout exists, only the first-save button appears.
		this.firstSaveButton.SetActive(!isFirstSaved && this.oprStatus == OperationStatus.Selected);
		this.copyCancelButton.SetActive(this.oprStatus == OperationStatus.Copying);
	}

	/// <summary>
	/// レイアウトを生成
	/// </summary>
	/// <returns>生成数</returns>
	int GenerateItem()
	{
		// One slot beyond the owned layouts, clamped between AvailableCount + 1 and MaxCount. For
		// example, 3 layouts, AvailableCount 5 and MaxCount 10 give 4, which is raised to 6, so
		// slots 1 to 6 are shown.
		int activeCount = IngameController.Layout.Layouts.Count + 1;
		int maxCount = IngameController.Layout.MaxCount;

		// 常時表示の数計算
		// 利用可能スロットの直近の空きスロットまで表示
		int normalCount = IngameController.Layout.AvailableCount + 1;
		activeCount = Mathf.Clamp(activeCount, normalCount, maxCount);

		// 生成
		for (int i = 0; i < activeCount; i++)
		{
			LayoutItem item = this.layoutItem.InstantiateTo<LayoutItem>(this.grid.transform);

			// Slot numbers start at 1. A slot whose number has a layout becomes an owned item; any
			// other slot becomes a blank slot that can be bought.
			var layout = IngameController.Layout.Layouts.Find(l => l.LayoutNumber == (i + 1));
			if (layout != null)
			{
				this.GenerateOwnedLayoutItem(item, layout.LayoutNumber);
			}
			else
			{
				this.GenerateNotOwnLayoutItem(item, i + 1);
			}
		}

		return activeCount;
	}

	/// <summary>
	/// 所有レイアウトを生成
	/// </summary>
	/// <param name="item"></param>
	/// <param name="layoutNumber"></param>
	void GenerateOwnedLayoutItem(LayoutItem item, int layoutNumber)
	{
		// 表示設定
		var layout = IngameController.Layout.Layouts.Find(l => l.LayoutNumber == layoutNumber);
		item.InitializeForOwnedContents(layout);
		// Only owned items receive these callbacks, so only owned items are added to layoutItems.
		item.onOwnedContentClicked = this.OnOwnedItemClicked;
		item.onCopyToButtonClicked = this.OnCopyToButtonClicked;
		item.onChangeName = this.OnChangeName;
		item.onBanInputObjectClicked = this.OnBanInputObjectClicked;

		// 編集中レイアウトにチェックマーク
		if (this.selectedModel != null &&
			this.selectedModel.LayoutNumber == layout.LayoutNumber)
		{
			// Restores the check mark for the current selection after a rebuild, for example after
			// a copy or a first save.
			item.ShowCheckBox();
			// 保護：タイミングの都合上ここでボタンの更新を呼んでも問題はない
			this.UpdateButtons();
		}

		// 表示順
		item.name = layoutNumber.ToString("D4") + "_" + item.name;

		// リストに登録
		this.layoutItems.Add(item);

		// サムネイル描画
		IngameController.Layout.Thumbnail.Load(layout.LayoutNumber)
			.WithLock(UIManager.LockType.Transparent)
			.Done(texture => { item.ApplyThumbnail(texture); })
			.Fail(_ => { item.ApplyThumbnail(null); })
			.AddTo(this);
	}

	/// <summary>
	/// 枠用ブランクレイアウトを生成
	/// </summary>
	/// <param name="item"></param>
	void GenerateNotOwnLayoutItem(LayoutItem item, int layoutNumber)
	{
		// Blank items get only the purchase callback. They are not added to layoutItems.
		item.InitializeForNotOwnContents(layoutNumber);
		item.onNotOwnContentClicked = this.OnNotOwnItemClicked;

		// 表示順
		item.name = layoutNumber.ToString("D4") + "_" + item.name;
	}

	/// <summary>
	/// 所有アイテムがクリックされた
	/// </summary>
	/// <param name="layout"></param>
	void OnOwnedItemClicked(Model.LayoutModel layout)
	{
		// 表示に従って操作状態を動かす
		if (this.oprStatus == OperationStatus.Copying) { return; }
		this.oprStatus = OperationStatus.Selected;

		// Pairs each entry of layoutItems with the layout at the same index of Layouts. Only the
		// item whose layout number matches the clicked one gets the check mark.
		foreach (var i in Enumerable.Range(0, this.layoutItems.Count))
		{
			var item = this.layoutItems[i];
			var curLayout = IngameController.Layout.Layouts[i];

			// 編集中レイアウトにチェックマーク
			if (curLayout.LayoutNumber == layout.LayoutNumber)
			{
				item.ShowCheckBox();
			}
			else
			{
				item.HideCheckBox();
			}
		}

		this.selectedModel = layout;
		this.UpdateButtons();
	}

	/// <summary>
	/// 未所有アイテムがクリックされた
	/// </summary>
	/// <param name="layoutNumber"></param>
	void OnNotOwnItemClicked(int layoutNumber)
	{
		// コピー中はスルー
		if (this.oprStatus == OperationStatus.Copying) { return; }

		// 必要なダイヤ表示のため先に確認ウィンドウを開く
		int needCrystal = Game.Mst.LayoutSettings[layoutNumber - 1].CrystalAmount;
		string message = Localization.Get("LayoutWindow.Expand.Message");
		// The window needs the crystal cost, so it opens before any server call is made. Expansion
		// runs only through onUseCrystal.
		var window = UseDiamondWindow.GenerateYesNo(message, needCrystal, string.Empty);
		window.onUseCrystal = applyMethod =>
		{
			IngameController.Layout.Expand(layoutNumber)
				.Done(_ =>
				{
					// ゲーム内通貨の更新
					if (applyMethod != null)
					{
						// Updates the in-game currency with the crystals spent, but only if the
						// window supplied applyMethod.
						applyMethod(needCrystal, Vector3.zero);
					}

					// 拡張完了の通知
					string msg = Localization.Get("LayoutWindow.ExpandSuccess.Butler.Message");
					var confirm = AvatarConfirmWindow.GenerateOKAsButler(msg);
					// The slot list is rebuilt only after the player dismisses the success
					// message.
					confirm.onOK = d => { this.UpdateView(); };
				})
				.Conflict(msg => { ConfirmWindow.GenerateOK(msg); })
				.AddTo(this);
		};
	}

	/// <summary>
	/// コピーボタンがクリックされた
	/// </summary>
	/// <param name="targetLayout"></param>
	void OnCopyToButtonClicked(Model.LayoutModel targetLayout)
	{
		// An unsaved (dummy) target is copied without confirmation; copying onto a saved layout
		// asks first.
		if (targetLayout.IsDummy)
		{
			this.CopyLayout(targetLayout);
			return;
		}

		// コピー確認窓
		string message = Localization.Get("LayoutWindow.Confirm.Copy");
		var window = AvatarConfirmWindow.GenerateYesNoAsButler(message);
		window.onOK = d => { this.CopyLayout(targetLayout); };
	}

	/// <summary>
	/// レイアウトのコピー実行
	/// </summary>
	/// <param name="targetLayout"></param>
	void CopyLayout(Model.LayoutModel targetLayout)
	{
		// Copies from the selected layout onto the target. On success, UpdateView rebuilds every
		// item, so the copy-to buttons and input blocks from Copying mode are removed along with
		// the old items.
		IngameController.Layout.Copy(this.selectedModel.LayoutNumber, targetLayout.LayoutNumber)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => { this.oprStatus = OperationStatus.Selected; })
			.Done(_ => { this.UpdateView(); })
			.Done(_ => { this.UpdateButtons(); })
			.Done(_ => { this.scrollView.UpdatePosition(); })
			.AddTo(this);
	}

	/// <summary>
	/// ユーザーがレイアウト名を入力した
	/// </summary>
	/// <param name="inputString"></param>
	void OnChangeName(LayoutItem item, Model.LayoutModel layout, string inputString)
	{
		// 名前が入ってなかったらスルー
		string judgeString = inputString.Trim();

		// 名前なしは許可しない
		if (judgeString == string.Empty)
		{
			var confirm = ConfirmWindow.GenerateOK(Localization.Get("LayoutWindow.NameEmpty.Message"));
			// Every rejected or finished rename calls RefreshLayoutName after the OK, which puts
			// the item's name display back in sync with the model.
			confirm.onOK = d => { item.RefreshLayoutName(); };
			return;
		}

		// 変更してない場合も除外
		if (judgeString == layout.Name)
		{
			var confirm = ConfirmWindow.GenerateOK(Localization.Get("LayoutWindow.ChangedName.Message"));
			confirm.onOK = d => { item.RefreshLayoutName(); };
			return;
		}

		// リネーム送信
		layout.ChangeName(judgeString)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ =>
			{
				var confirm = ConfirmWindow.GenerateOK(Localization.Get("LayoutWindow.ChangedName.Message"));
				confirm.onOK = d => { item.RefreshLayoutName(); };
			})
			.Conflict(msg =>
			{
				// 名前か押せなくなるバグ対処
				var confirm = ConfirmWindow.GenerateOK(msg);
				confirm.onOK = d => { item.RefreshLayoutName(); };
			})
			.AddTo(this);
	}

	/// <summary>
	/// 名称入力欄がクリックされた
	/// </summary>
	/// <param name="layout"></param>
	void OnBanInputObjectClicked(Model.LayoutModel layout)
	{
		// コピー中
		if (this.oprStatus == OperationStatus.Copying)
		{
			// Name input is blocked while copying and for unsaved layouts; this explains which
			// case applies. Otherwise nothing happens.
			ConfirmWindow.GenerateOK(Localization.Get("LayoutWindow.CannotChangeName.Copying.Message"));
			return;
		}

		// 未保存
		if (layout.IsDummy)
		{
			ConfirmWindow.GenerateOK(Localization.Get("LayoutWindow.CannotChangeName.NoSave.Message"));
			return;
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void OnBackButtonClicked()
	{
		this.Close();
	}

	/// <summary>
	/// 編集
	/// </summary>
	public void OnEditButtonClicked()
	{
		// 配置中のレイアウトは確認ダイアログを出してから
		if (this.selectedModel.Active)
		{
			// Editing the active layout needs an acknowledgement before edit mode starts.
			var window = AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("LayoutWindow.EditActiveLayout.Message"));
			window.DescriptionColor = Color.white;
			window.onOK = d => { this.EnterEditMode(); };
			return;
		}

		// 編集モードへ移行
		this.EnterEditMode();
	}

	/// <summary>
	/// 編集モードへ突入
	/// </summary>
	void EnterEditMode()
	{
		// Switches the in-game panel to layout editing and closes this window only after StartEdit
		// succeeds.
		IngameController.Layout.StartEdit(this.selectedModel.LayoutNumber, false)
			.Done(_ =>
			{
				// ゲームに切り替え
				IngameController.Instance.IngameUIRoot.IngamePanel.SetActiveLayoutEdit(true);
				this.Close();
			});
	}

	/// <summary>
	/// コピー開始
	/// </summary>
	public void OnCopyButtonClicked()
	{
		// Repeated clicks while already copying do nothing.
		if (this.oprStatus == OperationStatus.Copying) { return; }
		this.oprStatus = OperationStatus.Copying;

		// Setボタンを出す
		foreach (var i in Enumerable.Range(0, this.layoutItems.Count))
		{
			var item = this.layoutItems[i];
			var curLayout = IngameController.Layout.Layouts[i];
			// Blocks name input on every item during copying; OnCopyCancelButtonClicked unblocks
			// it.
			item.SwitchBanInputObject(true);

			// 対象以外かつ配置中でないものに表示される
			if (curLayout.LayoutNumber != this.selectedModel.LayoutNumber && !curLayout.Active)
			{
				item.ShowCopyToButton();
			}
		}

		this.UpdateButtons();
	}

	/// <summary>
	/// レイアウトを切り替える
	/// </summary>
	public void OnUseButtonClicked()
	{
		// ゲームで弾くようにはなってるが無いと不便だからクライアントが親切に弾く
		if (!this.selectedModel.Activatable)
		{
			// 何故使えないのかの説明追加
			string butlerMessage = Localization.Get("LayoutWindow.NotActivate.Message");
			AvatarConfirmWindow.GenerateOKAsButler(butlerMessage);
			return;
		}

		IngameController.Layout.ChangeLayout(this.selectedModel.LayoutNumber);
	}

	/// <summary>
	/// コピー取消
	/// </summary>
	public void OnCopyCancelButtonClicked()
	{
		// Undoes OnCopyButtonClicked and keeps the current selection.
		this.oprStatus = OperationStatus.Selected;

		// Setボタンを隠す
		foreach (var item in this.layoutItems)
		{
			item.SwitchBanInputObject(false);
			item.HideCopyToButton();
		}

		this.UpdateButtons();
	}

	public void OnFirstSaveButtonClicked()
	{
		// Once the first save succeeds, the buttons switch from the first-save button to the full
		// action group and the items are rebuilt.
		IngameController.Layout.FirstSave(this.selectedModel.LayoutNumber)
			.Done(_ => { this.UpdateButtons(); })
			.Done(_ => { this.UpdateView(); })
			.AddTo(this);
	}

	public override bool OnEscapeKeyPress(bool animation)
	{
		// Close中にBackキーが押されてもスルー
		if (this.IsAnimating) { return false; }
		// Returning false while animating or while the UI is locked leaves the key unhandled.
		if (SingletonBehaviour<UIManager>.Instance.IsLocked) { return false; }

		// In Copying the back key only leaves copy mode and plays the cancel sound; in any other
		// state it closes the window.
		if (this.oprStatus == OperationStatus.Copying)
		{
			// コピーモードならコピーたモードを終了する
			this.OnCopyCancelButtonClicked();
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_cancel", 0);
		}
		else
		{
			// それ以外なら閉じる
			this.Close(animation);
		}

		return true;
	}

	public override void Close(bool animation)
	{
		// Saved before the base close, so the next Initialize can restore it.
		scrollHorizontalPosition = this.scrollView.horizontalScrollBar.value;
		base.Close(animation);
	}
}
