/*
 * Drives one roulette screen. Initialize picks crystal or ticket contents for the OprRoulette,
 * wires the play button detector to those contents and fills the wheel. A play request is checked
 * for activity and confirmed by the contents; then the server call runs while the wheel already
 * spins. On success the fee is consumed, and each result in turn stops the wheel, is shown in a
 * result view and is granted. onPlay and onRecievePrize bracket this sequence, and conflicts
 * either reload the game or show an expiry message that closes the window.
 */
using Model;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using UniPromise;

public class RouletteView : NavigationUI<UITitleNavigationBar> {
	[SerializeField]
	private UIButton lineupButton;
	[SerializeField]
	private GameObject lineupFirstTimeIcon;
	[SerializeField]
	private RouletteCrystalContents crystalContents;
	[SerializeField]
	private RouletteTicketContents ticketContents;
	[SerializeField]
	private RouletteWheel wheelContents;
	[SerializeField]
	private GameObject wheelPosition;
	[SerializeField]
	private RouletteButtonDetector buttonDetector;

	private OprRoulette oprRoulette;
	private RouletteContentsBase contents;
	private RouletteSaleSelectWindow saleWindow;

	public Action onPlay;
	public Action onRecievePrize;

	private Vector3 WorldWheelPosition { get { return UIManager.NGUILocalToNGUIWorld(wheelPosition.transform); } }

	public void Initialize(OprRoulette roulette, bool useLineup) {
		oprRoulette = roulette;

		lineupButton.gameObject.SetActive(useLineup);
		InitializeFirstTimeIcon();

		if (roulette.rouletteType == OprRoulette.Type.Ticket) {
			contents = ticketContents;
			crystalContents.gameObject.SetActive(false);

			NavigationBar.SetTitle(Localization.Get("RouletteView.Ticket.Title"));
		} else {
			contents = crystalContents;
			ticketContents.gameObject.SetActive(false);

			NavigationBar.SetTitle(Localization.Get("RouletteView.Title"));
		}
		contents.Initialize(roulette);

		wheelContents.Initialize(roulette.roulettePrizes);

		buttonDetector.onClick = () => contents.OnPlayClicked();
		buttonDetector.onPress = (pressed) => contents.OnPlayPress(pressed);
		buttonDetector.onApplicationPause = (state) => contents.OnApplicationPause(state);

		contents.UpdateView();
	}

	private void InitializeFirstTimeIcon() {
		lineupFirstTimeIcon.SetActive(false);

		// Shows the icon only if there is another active crystal roulette whose sale this user has
		// not played yet.
		bool initializeFirstTimeIcon = OprRoulette.ActiveCrystalRoulettes.Exists((r)=>r != oprRoulette && !Game.User.IsPlayedRouletteSale(r));
		if (initializeFirstTimeIcon) {
			// Fades the icon in: every child widget, inactive ones included, is set to alpha 0
			// first, then the object is shown and tweened to alpha 1 over 0.5 s.
			Action onAppear = () => {
				foreach (var item in lineupFirstTimeIcon.GetComponentsInChildren<UIWidget>(true)) {
					Color color = item.color;
					color.a = 0;
					item.color = color;
				}
				lineupFirstTimeIcon.SetActive(true);
				TweenAlpha.Begin(lineupFirstTimeIcon, 0.5f, 1f);
			};

			// When this view is the navigation's top UI, the hook goes on the base
			// RouletteWindow's OnAppeared; otherwise it goes on this view's own OnAppeared.
			if (navigation.TopUI == this) {
				var baseUI = navigation.BaseUI as RouletteWindow;
				baseUI.OnAppeared = onAppear;
			} else {
				OnAppeared = onAppear;
			}
		}
	}

	protected override void OnAppear() {
		base.OnAppear();

		if (!oprRoulette.IsSaleActive) return;

		//セール中なら未挑戦の際には選択ウィンドウを出す
		if (Game.User.IsPlayedRouletteSale(oprRoulette)) return;

		// Buttons stay locked until the sale window has finished appearing.
		LockButtons();

		saleWindow = SingletonBehaviour<UIManager>.Instance.GenerateUI<RouletteSaleSelectWindow>();
		AddChild(saleWindow);
		saleWindow.Initialize(oprRoulette);
		saleWindow.onBuySinglePlay = OnPlaySaleSingle;
		saleWindow.onBuyMutiplePlay = OnPlaySaleMultiple;

		saleWindow.OnAppeared = () => {
			UnlockButtons();
		};
		saleWindow.Open();
	}

	public void OnOpenList() {
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<RoulettePrizeListWindow>();
		ui.Initialize(oprRoulette);
	}

	public void OnPlay() {
		PlayRoulette(false);
	}

	private void OnPlaySaleSingle() {
		PlayRoulette(false);
	}

	private void OnPlaySaleMultiple() {
		PlayRoulette(true);
	}

	/// <summary>
	/// Rejects at once when the roulette is no longer active; otherwise the contents' ConfirmPlay
	/// decides. On success any open sale window closes before ExecutePlay runs. An inactive
	/// roulette shows the expiration message, and other failures are ignored here.
	/// </summary>
	private void PlayRoulette(bool isMultiple) {
		//いろいろチェックをかけて
		ConfirmActive().
			Then(_ => contents.ConfirmPlay(isMultiple)).
			Done(_ => {
				if (saleWindow != null) saleWindow.Close();
			}).
			Done(_=>ExecutePlay(isMultiple)).
			Fail((e) => {
				if (e is RouletteNotActiveException) {
					ShowExpirationMessage();
				}
			}); 
	}

	/// <summary>
	/// The wheel starts spinning before the request returns and keeps looping until StopWheel gives
	/// it a target. The lineup button stays disabled until every prize has been received, and AddTo
	/// ties the chain to this component.
	/// </summary>
	private void ExecutePlay(bool isMultiple) {
		
		if (onPlay != null) onPlay();
		lineupButton.isEnabled = false;

		StartWheel(isMultiple);
		oprRoulette.Play(isMultiple).
			WithLock(UIManager.LockType.Transparent).
			Then(results => OnPlaySuccess(results, isMultiple)).
			Done(_ => {
				if (onRecievePrize != null) onRecievePrize();
			}).Done(_ => lineupButton.isEnabled = true).
			Conflict(OnPlayConflict).
			AddTo(this);
	}

	private UniPromise.Promise<Unit> OnPlaySuccess(List<OprRoulette.Result> results, bool isMultiple) {
		// Reports one PlayRoulette achievement per result, so a multiple play with 10 results adds
		// 10.
		for (int i = 0; i < results.Count; i++) {
			IngameController.Instance.Achieve(MstAchievement.Categories.PlayRoulette, 1);

		}

		ConsumeFee(isMultiple); //通信待ちしない

		// The returned promise resolves only after the RecievePrizes coroutine has gone through
		// every result.
		Deferred<Unit> deferred = new Deferred<Unit>();
		StartCoroutine(RecievePrizes(results, () => deferred.Resolve(Unit.Default)));
		return deferred;
	}

	private void OnPlayConflict(string message) {
		contents.OnConflict();
		// Index -1 makes the wheel pick a random area, so the spin loop ends; no callback is
		// passed, so no prize is granted.
		wheelContents.Stop(-1);
		// Only the literal message "Refresh" triggers a reload; any other text is shown as the
		// expiry message.
		if (message == "Refresh") {
			ReloadScene();
		} else {
			ShowExpirationMessage(message);
		}
	}

	private void ConsumeFee(bool isMultiple) {
		int price = Game.User.GetRoulettePrice(oprRoulette, isMultiple);
		contents.ConsumeFee(price, WorldWheelPosition);

		if (oprRoulette.IsSaleActive) {
			Game.User.PlayRouletteSale(oprRoulette);
		}
	}

	/// <summary>
	/// Expects at least one result and removes the first one from the passed list. That first
	/// result stops the spin started in ExecutePlay; each later one restarts the wheel in multiple
	/// mode before stopping it. All of this runs under a transparent UI lock.
	/// </summary>
	private IEnumerator RecievePrizes(List<OprRoulette.Result> results, Action onRecieved) {
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

		var first = results[0];
		results.RemoveAt(0);
		yield return StartCoroutine(StopWheel(first));

		foreach (var result in results) {
			StartWheel(true);
			yield return StartCoroutine(StopWheel(result));
		}

		SingletonBehaviour<UIManager>.Instance.Unlock();

		if (onRecieved != null) onRecieved();
	}

	private void StartWheel(bool multiple) {
		wheelContents.StartPlay(multiple);
	}

	private IEnumerator StopWheel(OprRoulette.Result result) {
		OprRoulettePrize prize = null;
		wheelContents.Stop(result.wheelIndex, (p) => prize = p);

		// Waits frame by frame until the wheel reports the prize it landed on.
		while (prize == null) {
			yield return null;
		}

		bool recieved = false;
		// The prize is granted only when the result view disappears, and the coroutine waits for
		// that before the next spin starts.
		OpenResultView(prize, () => {
			RecievePrize(prize);
			recieved = true;
		});

		while (!recieved) {
			yield return null;
		}
	}

	private void OpenResultView(OprRoulettePrize resultPrize, Action onDisappeared) {
		RouletteResultView ui = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteResultView>();
		ui.Initialize(resultPrize.ImagePath);
		ui.OnDisappeared = onDisappeared;
		AddChild(ui);

		Util.Reparent(wheelPosition, ui.gameObject);
	}

	private void RecievePrize(OprRoulettePrize resultPrize) {

		// Prize types other than Decoration and Item grant nothing here.
		switch (resultPrize.PrizeType) {
			case OprRoulettePrize.Type.Decoration:
				RecieveDecoration(resultPrize.MstShop);
				break;
			case OprRoulettePrize.Type.Item:
				RecieveItem(resultPrize.MstItem);
				break;
		}
	}

	private void RecieveDecoration(MstShop mstShop) {

		// Adds one present decoration for the shop entry's facility, sends a homing icon from the
		// wheel position, records the entry in ShopStorage and refreshes the shop menu.
		SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(mstShop.MstFacility.Id, 1);

		var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(WorldWheelPosition, mstShop.ImagePath, 1);
		HomingEffectSet(icon);

		ShopStorage.Record(mstShop);
		IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
	}

	private void RecieveItem(MstItem mstItem) {
		HomingIcon icon = null;
		// Costume patterns use a separate obtain call; both grant one unit and return a homing
		// icon that starts at the wheel.
		if (mstItem.IsCostumePattern) {
			icon = IngameController.Instance.ObtainCostumePatternWithHomingIcon(mstItem, 1, WorldWheelPosition);
		} else {
			icon = IngameController.Instance.ObtainItemWithHomingIcon(mstItem, 1, WorldWheelPosition);
		}

		HomingEffectSet(icon);
	}

	private void HomingEffectSet(HomingIcon icon) {
		// Puts the icon's panel at the next unused NGUI depth so it draws above existing panels,
		// then attaches a UIEffFollow effect instance.
		icon.FacilityPanel.depth = UIPanel.nextUnusedDepth;
		Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
	}

	/// <summary>
	/// Wraps the IsActive check in an already settled promise so it can head the PlayRoulette
	/// chain.
	/// </summary>
	private Promise<Unit> ConfirmActive() {
		if (!oprRoulette.IsActive) {
			return new RejectedPromise<Unit>(new RouletteNotActiveException());
		}
		return new ResolvedPromise<Unit>(Unit.Default);
	}

	private void ReloadScene() {
		var ui = ConfirmWindow.GenerateOK(Localization.Get("RouletteView.Reset.Message"));
		ui.OnDisappeared = () => {
			IngameController.Instance.RestartAndReload();
		};
	}

	private void ShowExpirationMessage(string message = null) {
		// A null or empty message falls back to the localized default text.
		string text = !string.IsNullOrEmpty(message) ? message : Localization.Get("RouletteView.Expiration.Message");
		var ui = ConfirmWindow.GenerateOK(text);
		ui.OnDisappeared = () => {
			//ウインドウは閉じるだけ
			WindowUI parent = navigation.BaseUI as WindowUI;
			parent.Close();
		};
	}

	public void OnLineupListButtonClicked() {
		// Asks the base RouletteWindow to open the lineup, then closes that window.
		var window = navigation.BaseUI as RouletteWindow;
		window.OpenLineup();

		window.Close();
	}
}
