/*
 * Boots the app once and then rebuilds game state on demand. The first Awake wires up logging,
 * networking, URL handling and caching, and spawns the persistent manager objects. Initialize then
 * resets those managers and runs a coroutine that loads master and user data and asset bundles,
 * preloads images and sounds, prepares local storage and marks the game ready, while callers poll
 * the returned progress set. The class also handles crystal spending and in-app purchases; there,
 * the purchase coroutine, the retry and cancel dialogs and inPurchase together decide when the end
 * callback runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

using ZaldeTia;
using UniRx;
using Model;
using Api;
using AssetBundler;

public class GameController : SingletonBehaviour<GameController>
{
	[SerializeField] Prefab sharedPrefab;
	[SerializeField] Prefab sharedMaterial;
	[SerializeField] Prefab sharedDB;
	[SerializeField] Prefab fingerGesturesPrefab;
	[SerializeField] Prefab assetBundleLoaderPrefab;
	[SerializeField] Prefab uiManagerPrefab;
	[SerializeField] Prefab avatarManagerPrefab;
	[SerializeField] Prefab avatarIconManagerPrefab;
	[SerializeField] Prefab soundManagerPrefab;
	[SerializeField] Prefab bgmManagerPrefab;
	[SerializeField] Prefab tutorialManagerPrefab;
	[SerializeField] Prefab assetManagerPrefab;
	[SerializeField] Prefab pushNotificationPrefab;
	[SerializeField] Prefab intervalLoggerPrefab;
	[SerializeField] Prefab screenCapturerPrefab;
	[SerializeField] Prefab localNotificationManagerPrefab;

	[SerializeField] GameObject canvasRoot;
	[SerializeField] LocalizeSdkInitiator localizeSdk;

	private CompositeDisposable disposables = new CompositeDisposable();

	/// <summary>
	/// Collects the four loads started in LoadDataAndAssets and is replaced by Reset on each
	/// Initialize.
	/// </summary>
	private ChunkedProgresses progresses;
	private bool isReady = false;
	private bool inPurchase = false;	
	/// <summary>
	/// Set to the time at which each initialization finished.
	/// </summary>
	private GameTime lastLoggedAt;

	/// <summary>
	/// Non-null while a charge window is open, so a second shortfall does not open another one.
	/// </summary>
	private CrystalChargeWindow chargeWindow = null;

	public Action<int> OnCrystalRestored;

	public static bool IsReady { get { return Instance.isReady; } }
	public static bool InPurchase { get { return Instance.inPurchase; } }
	public static GameTime LastLoggedAt { get { return Instance.lastLoggedAt; } }

	public override void SingleAwake()
	{
		LocalizeTableSwitcher.SwitchTable (AppConfig.Language);
		Debug.Log ("language : " + AppConfig.Language);

		// Log messages from the main thread and from other threads both reach OnLogCallback.
		Application.logMessageReceived       += OnLogCallback;
		Application.logMessageReceivedThreaded += OnLogCallback;
		UniRx.MainThreadDispatcher.Initialize();

		NetworkManager.Initialize();
		URLSchemeHandler.Initialize();

		InitAdvertiseSDK();

		AssetBundler.CustomCaching.Initialize(ZaldeTia.UnityDataPath.DataPath.InternalCachePath);

		// The controller and its managers outlive scene loads: another scene's controller gives way to
		// this one (SingletonBehaviour.Awake) and its scene reads what the managers hold.
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(sharedPrefab.Instantiate());
		DontDestroyOnLoad(sharedMaterial.Instantiate());
		DontDestroyOnLoad(sharedDB.Instantiate());
		DontDestroyOnLoad(fingerGesturesPrefab.Instantiate());
		DontDestroyOnLoad(assetBundleLoaderPrefab.Instantiate());
		DontDestroyOnLoad(uiManagerPrefab.Instantiate());
		DontDestroyOnLoad(avatarManagerPrefab.Instantiate());
		DontDestroyOnLoad(avatarIconManagerPrefab.Instantiate());
		DontDestroyOnLoad(soundManagerPrefab.Instantiate());
		DontDestroyOnLoad(bgmManagerPrefab.Instantiate());
		DontDestroyOnLoad(tutorialManagerPrefab.Instantiate());
		DontDestroyOnLoad(assetManagerPrefab.Instantiate());
		DontDestroyOnLoad(pushNotificationPrefab.Instantiate());
		DontDestroyOnLoad(intervalLoggerPrefab.Instantiate());
		DontDestroyOnLoad(screenCapturerPrefab.Instantiate());
		DontDestroyOnLoad(localNotificationManagerPrefab.Instantiate());
		localizeSdk.Initialize();
		// LocalNotificationManager.Instance exists only because its prefab was instantiated above.
		LocalNotificationManager.Instance.Initialize(Localization.Get("AppName"));
	}

	void InitAdvertiseSDK()
	{
		FoxHelper.SendInstall(FoxEnvironment.Production);
	}

	/// <summary>
	/// Returns at once without waiting for the load. The returned object is the same one
	/// LoadDataAndAssets fills later, so the caller sees entries as they are added, and IsReady
	/// turns true when _Initialize ends.
	/// </summary>
	public static ChunkedProgresses Initialize()
	{
		Instance.Reset();
		Instance.StartCoroutine(Instance._Initialize());
		return Instance.progresses;
	}

	IEnumerator _Initialize()
	{
		yield return StartCoroutine(LoadDataAndAssets());
		// Game.User is only valid after LoadDataAndAssets, so the scene context and all
		// user-dependent setup come after it.
		SceneContext.Reset();
		SceneContext.userId = Game.User.Id;

		Game.User.achievementTrackers.CreateAll(Game.Mst.Achievements);
		// Tutorial state must be set before RegisterNativePlugins, which skips the push token
		// while the tutorial is running.
		SingletonBehaviour<TutorialManager>.Instance.Initialize(Game.User);

		// Runs after user data has loaded, because a new or rebuilt database is restored from
		// Game.User.
		LocalStorage.Initialize();

		RegisterNativePlugins();

		lastLoggedAt = GameTime.Now;
		isReady = true;
	}

	/// <summary>
	/// Stops any earlier initialization or purchase and clears UI and icons before a new load. The
	/// composite is recreated because AbortAll disposed the old one, and a disposed
	/// CompositeDisposable disposes anything added to it later at once.
	/// </summary>
	void Reset()
	{
		AbortAll();
		SingletonBehaviour<AvatarIconManager>.Instance.Cleanup();
		SingletonBehaviour<UIManager>.Instance.Clear();
		disposables = new CompositeDisposable();
		// Created with 4, the number of progresses LoadDataAndAssets adds.
		progresses = new ChunkedProgresses(4);
		isReady = false;
		inPurchase = false;
	}

	/// <summary>
	/// Stops every coroutine on this object, including a running initialization or purchase, and
	/// cancels pending network and bundle loads.
	/// </summary>
	public void AbortAll()
	{
		StopAllCoroutines();
		NetworkManager.Reset();
		SingletonBehaviour<AssetBundleLoader>.Instance.AbortAll();
		inPurchase = false;
		disposables.Dispose();
	}

	/// <summary>
	/// Waits for the app environment, then runs data loading and bundle-loader initialization side
	/// by side, releases unused assets, and preloads images and sounds. It finishes once all four
	/// progresses stop loading.
	/// </summary>
	IEnumerator LoadDataAndAssets()
	{
		if (!AppConfig.Environment.IsReady)
		{
			// Requests the environment once, then polls it each frame until it reports ready.
			Game.UpdateAppEnvironment(false);
			while (!AppConfig.Environment.IsReady) yield return null;
		}

		IProgressive progress = Game.Load();
		IProgressive assetProgress = SingletonBehaviour<AssetBundleLoader>.Instance.Initialize();

		progresses.Add(progress, "Game.Load");
		progresses.Add(assetProgress, "AssetBundleLoader.Init");
		while (progress.IsLoading || assetProgress.IsLoading)
			yield return null;

		yield return Resources.UnloadUnusedAssets();
		
		progresses.Add(SingletonBehaviour<AssetManager>.Instance.PreloadImageAssets(), "AssetManager.PreloadImage");
		progresses.Add(SingletonBehaviour<AssetManager>.Instance.PreloadSoundAssets(), "AssetManager.PreloadSound");
		// IsLoading covers all four entries, including the two that have already finished.
		while (progresses.IsLoading)
			yield return null;
	}

	void RegisterNativePlugins()
	{
		if(!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
			SingletonBehaviour<PushNotification>.Instance.RegisterPushToken();
	}

	/// <summary>
	/// Warnings and plain logs return at once. Listed known errors are dropped, and one asset
	/// bundle archive error is rethrown with the cache state attached. A cache initialization
	/// failure goes to the asset request error reporter, and every other error goes to
	/// ClientErrorHandler.
	/// </summary>
	void OnLogCallback(string message, string trace, LogType type)
	{
		if(type != LogType.Error && type != LogType.Exception) return;
		if( message.Contains("Stale touch detected") ) return;
		if( message.Contains("FMOD::") ) return;
		if( message.Contains("Failed to decompress data for the AssetBundle 'Memory'.") ) return;
		if( message.Contains("Unable to open archive file: mem:/CAB") )
		{
			throw new Exception(message + " : Caching.ready=" + Caching.ready);
		}
		if( message.Contains("Failed to initialize cache for the AssetBundle 'Memory'.") )
		{
			var ex = new Exception(message);
			AssetRequestBase.ReportGlobalError(ex);
			return;
		}

		ClientErrorHandler.Execute(message, trace);
	}

	void ShowCanvas()
	{
		canvasRoot.SetActive(true);
	}

	void HideCanvas()
	{
		canvasRoot.SetActive(false);
	}

	// Client Error をサーバーに送信する
	public static UniPromise.Promise<Unit> RecordLog(string key, string val)
	{
		return LogClientApi.Create(key, val);
	}

	// URLProposeのアイコンを表示する
	public static void ShowURLProposeIcon()
	{
		Instance.ShowCanvas();
	}

	// URLProposeのアイコンを非表示にする
	public static void HideURLProposeIcon()
	{
		Instance.HideCanvas();
	}

	/// <summary>
	/// With enough balance, onConsumed receives ApplyConsumeCrystal and supplies the amount and
	/// icon position itself; nothing is deducted here. Otherwise a charge window opens, and
	/// onCharged runs when it is about to disappear, whether or not anything was bought. Example:
	/// with a balance of 50 and a need of 80, the window opens, and a second call while it is still
	/// open does nothing.
	/// </summary>
	public void TryConsumeCrystal(int needCrystal, Action<Action<int, Vector3>> onConsumed, System.Action onCharged = null)
	{
		if (Game.User.Crystal >= needCrystal)
		{
			if (onConsumed != null) onConsumed(ApplyConsumeCrystal);
			return;
		}
		else if (this.chargeWindow == null)
		{
			this.chargeWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CrystalChargeWindow>();
			this.chargeWindow.onWillDisappear = ()=>
			{
				this.chargeWindow = null;
				if(onCharged != null) onCharged();
			};
		}
	}

	/// <summary>
	/// Deducts from the balance; the falling icon with the negative amount appears only while the
	/// Ingame scene controller is current.
	/// </summary>
	void ApplyConsumeCrystal(int amount, Vector3 iconPos)
	{
		Game.User.Crystal -= amount;

		if(IngameController.Instance != null)
			SingletonBehaviour<IconLauncher>.Instance.CreateFallCrystalIcon(iconPos, -amount);
	}

	/// <summary>
	/// Locks the UI and starts the purchase coroutine only after the server ping succeeds;
	/// PurchaseRoutine releases the lock.
	/// </summary>
	public void BeginPurchase(InAppProduct product, Action<InAppPurchase, int> onSuccess, Action onCancel, Action onPurchaseEnd)
	{
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);

		GameApi.Ping().Done(_ => {
			StartCoroutine(PurchaseRoutine(product, onSuccess, onCancel, onPurchaseEnd));
		});
	}

	/// <summary>
	/// Waits until the store call succeeds, fails for good or is cancelled, holds half a second,
	/// then unlocks the UI. On success it credits the amount and calls onSuccess; otherwise it
	/// shows the cancel dialog and calls onCancel. onPurchaseEnd runs last, once inPurchase is
	/// false: right away after a success, or when the cancel dialog closes.
	/// </summary>
	IEnumerator PurchaseRoutine(InAppProduct product, Action<InAppPurchase, int> onSuccess, Action onCancel, Action onPurchaseEnd)
	{
		inPurchase = true;
		bool complete = false;

		InAppPurchase purchase = null;
		int amount = 0;
		// Records the purchase and reports it to the analytics helpers. The credited amount is
		// base plus bonus, so 100 + 20 gives 120.
		InAppPurchase.Purchase(product, (p, a, bonus) => {
			purchase = p;
			SendLtv(purchase, product);
			amount = a + bonus;
			complete = true;
			var priceValue = GetPriceValue(product.price);
			MetapsHelper.TrackPurchase(product.productId, priceValue, product.currencyCode);
			FaceBookHelper.AppEventPurchase(product.productId, priceValue, product.currencyCode);
			AdjustHelper.AppEventPurchase(p.transactionId, priceValue, product.currencyCode);

		}, (ZaldeTia.HTTPErrorResponse res) => {
			// A retryable error leaves complete false, so the coroutine keeps waiting while the
			// retry dialog resends the request.
			if(IsRetryable(res))
				ShowRetryMessage(res);
			else
				complete = true;
		}, () => {
			complete = true;
		});

		while (!complete) yield return null;
		yield return new WaitForSeconds(0.5f);

		SingletonBehaviour<UIManager>.Instance.Unlock();
	
		if (purchase != null)
		{
			Game.User.Crystal += amount;
			inPurchase = false;
			onSuccess(purchase, amount);
		}
		else
		{
			ShowCancelMessage(onPurchaseEnd);
			onCancel();
		}

		while (inPurchase) yield return null;
		onPurchaseEnd();
	}

	/// <summary>
	/// Only a null response or a timeout is treated as final; any other error response is retried.
	/// </summary>
	bool IsRetryable(ZaldeTia.HTTPErrorResponse res)
	{
		if(res == null) return false;
		if(res.TimedOut) return false;
		return true;
	}

	/// <summary>
	/// Returns without sending when the purchase is null or its product id has no master entry. The
	/// title falls back to an empty string when product is null.
	/// </summary>
	public void SendLtv(InAppPurchase purchase, InAppProduct product)
	{
		if (purchase == null) return;

		var prod = MstInAppProduct.FindByProductID(purchase.productId);
		if (prod != null)
		{
			string itemName = product == null ? string.Empty : product.title;

			FoxHelper.SendEventPurchase(prod.FoxSku, itemName, prod.Price);
			FoxHelper.SendLtvWithPrice(NativeConfig.FoxPlugin.CVPOINT_ID_PURCHASE, prod.FoxSku, prod.Price);
		}
	}

	/// <summary>
	/// When the dialog closes, the failed request is rescheduled one second later, with the current
	/// UTC time in HTTP date format as its Accept-DateTime header.
	/// </summary>
	void ShowRetryMessage(ZaldeTia.HTTPErrorResponse res)
	{
		var window = ConfirmWindow.Generate( Localization.Get("GameController.Crystal.Error.Message"),
											Localization.Get("GameController.Crystal.Error.Retry") );
		window.OnDisappeared = () => {
			res.Request.SetHeader("Accept-DateTime", GameTime.Now.ToUniversalTime().ToString("R"));
			res.ScheduleRetry( TimeSpan.FromSeconds(1), null );
		};
	}

	/// <summary>
	/// inPurchase stays true until this dialog closes, which holds back onPurchaseEnd in
	/// PurchaseRoutine.
	/// </summary>
	void ShowCancelMessage(Action onPurchaseEnd)
	{
		var window = ConfirmWindow.GenerateOK(Localization.Get("GameController.Crystal.Cancel.Message"));
		window.OnDisappeared = () => {
			inPurchase = false;
		};
	}

	/// <summary>
	/// Removes every character that is not a digit or a dot before parsing, so "$1.99" becomes 1.99
	/// and "1,200" becomes 1200.
	/// </summary>
	static double GetPriceValue(string price)
	{
		var regex = new System.Text.RegularExpressions.Regex(@"[^0-9\.]");
		var text = regex.Replace(price, string.Empty);
		return double.Parse(text);
	}
}
