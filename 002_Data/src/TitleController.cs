/*
 * Runs the title scene. On the first title entry in a process it swaps the base transition for a
 * white screen plus attention screen, then holds the attention screen for two seconds or until a
 * key press; the static sawAttention flag keeps later entries on the normal transition. Loading
 * also shows the version, starts an asynchronous banner download, plays music and labels a forced
 * environment. Starting the game checks free storage, optionally confirms, refreshes the app
 * environment under a transparent UI lock and moves to the "Ingame" scene. The downloaded banner
 * texture is held so OnDestroy can destroy it.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using ZaldeTia;
using UniPromise;

public class TitleController : SceneController
{
	/// <summary>
	/// Appended to AppConfig.Environment.AssetHost to build the banner URL.
	/// </summary>
	private const string ImagePath = "/assets/images/collaboration/image.png";
	/// <summary>
	/// Compared in megabytes against AvailableStorageChecker.GetStorageAvailableMB.
	/// </summary>
	private const int storageWantFreeSpace = 1000; // [1GB]

	/// <summary>
	/// Static, so it outlives this controller and scene reloads within the process; InitTransition
	/// and LoadSceneRoutine both read it, and only LoadSceneRoutine sets it after the wait
	/// finishes.
	/// </summary>
	private static bool sawAttention;

	[SerializeField] private UILabel envLabel;
	[SerializeField] private UILabel bundleVersionLabel;
	[SerializeField] private UITexture eventTexture;

	/// <summary>
	/// The runtime texture from the banner request, kept so UnloadEventTexture can destroy it
	/// explicitly.
	/// </summary>
	private Texture2D _eventTexture;
	/// <summary>
	/// Created only when the attention screen has not been seen; stays null otherwise, and
	/// LoadSceneRoutine uses it only under the same condition.
	/// </summary>
	private ScreenTransition whiteScreen;

	/// <summary>
	/// Width and height handed to ImageRequest for the banner texture.
	/// </summary>
	[SerializeField] private int textureW = 213;
	[SerializeField] private int textureH = 213;

	protected override void Awake()
	{
		// Runs before base.Awake so whatever base initialization does starts from a reset
		// SceneContext.
		SceneContext.Reset();
		base.Awake();
	}

	protected override void InitTransition()
	{
		// 注意画面をまだ見ていない場合は注意画面をトランジションとして使う
		if (!sawAttention)
		{
			// The white screen is opened first and later transited in LoadSceneRoutine, while the
			// attention screen replaces the default transitioner.
			this.whiteScreen = UIManager.Instance.GenerateUI<ScreenTransition>("WhiteScreen");
			this.whiteScreen.Open(false);

			this.transitioner = UIManager.Instance.GenerateUI<ScreenTransition>("Attention");
			this.transitioner.Open(false);
		}
		else
		{
			base.InitTransition();
		}
	}

	protected override IEnumerator LoadSceneRoutine()
	{
		this.bundleVersionLabel.text = string.Format("ver {0}", BundleInfo.Version);

		// Returns immediately; the banner appears whenever the download callback fires, possibly
		// after loading completes.
		this.ShowBanner();

		// 注意画面をまだ見ていない場合は一定時間か入力があるまで表示する
		if (!sawAttention)
		{
			// Waits for the white screen transition, then the two-second-or-input hold, before
			// marking the attention screen as seen.
			yield return StartCoroutine(this.whiteScreen.Transit(true));
			yield return StartCoroutine(this.WaitTimeOrInput());
			sawAttention = true;
		}

		BgmManager.Instance.Play("RYOUKA", true);

		// Only a persistently overridden environment makes the otherwise hidden label visible.
		if (AppConfig.Environment.IsPresistentlyOverridden)
		{
			this.envLabel.gameObject.SetActive(true);
			this.envLabel.text = "[ Forced " + AppConfig.Environment.PersistentOrDefault() + " Mode ]";
		}
	}

	private void UnloadEventTexture()
	{
		// Without this check DestroyImmediate would be called when no banner was ever downloaded.
		if (this._eventTexture != null)
		{
			DestroyImmediate(this._eventTexture);
		}
	}

	private IEnumerator WaitTimeOrInput()
	{
		// Adds each frame's deltaTime until two seconds pass, yielding one frame per loop; at 60
		// fps that is about 120 frames. A key or mouse press on any checked frame ends the wait
		// early.
		for (float elapsedTime = 0f; elapsedTime < 2; elapsedTime += Time.deltaTime)
		{
			if (Input.anyKeyDown) break;
			yield return null;
		}
	}

	private void ShowBanner()
	{
		// Hidden until a texture arrives, so the banner area stays empty if the download never
		// succeeds.
		this.eventTexture.gameObject.SetActive(false);

		// AssetHost is read inside the Done callback, after the environment update completes;
		// AddTo(this) ties both subscriptions to this component's lifetime.
		Game.UpdateAppEnvironment(true).Done(_ =>
		{
			Action<Texture2D> successCallback = texture2d =>
			{
				// Clears existing children of the banner object before the new texture is shown.
				Util.DeleteAllChildren(this.eventTexture.gameObject.transform);
				// Stored for UnloadEventTexture, which destroys it when the scene ends.
				this._eventTexture = texture2d;
				this.eventTexture.mainTexture = texture2d;
				this.eventTexture.gameObject.SetActive(true);
			};

			new ImageRequest(new Uri(AppConfig.Environment.AssetHost + ImagePath), this.textureW, this.textureH, TextureFormat.ARGB32, successCallback)
				.Send()
				.AddTo(this);
		}).AddTo(this);
	}

	public void OnStartButtonClicked()
	{
		int availableMB = AvailableStorageChecker.GetStorageAvailableMB();
		// A negative value is treated as unknown and lets the game start. With the 1000 MB
		// threshold, 1500 starts directly, 1000 starts directly, 800 shows the warning, and -1
		// starts directly.
		if (availableMB < 0 || storageWantFreeSpace <= availableMB)
		{
			this.StartGame();
		}
		else
		{
			// ディスク空き容量が不足していたら警告を出す
			ConfirmWindow w = ConfirmWindow.GenerateOKCancel(Localization.Get("Title.Storage.NotEnough"));
			// Only OK continues; cancelling leaves the player on the title screen.
			w.onOK = (_) => this.StartGame();
		}
	}

	private void StartGame()
	{
		// Errors from the environment update are ignored, and the transparent lock blocks UI input
		// until the promise settles and the scene change begins.
		Game
			.UpdateAppEnvironment(ignoreError: true)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => this.MoveScene("Ingame"));
	}

	public void OnTitleSettingButton()
	{
		UIManager.Instance.PresentUI<TitleSettingWindow>("TitleSettingWindow");
	}

	protected override void OnEscapeKeyPress()
	{
		// Escape on the title asks the player to confirm quitting the application.
		ApplicationExit.ConfirmExit();
	}

	protected override void OnDestroy()
	{
		// Destroys the banner texture before base cleanup runs.
		UnloadEventTexture();
		base.OnDestroy();
	}
}
