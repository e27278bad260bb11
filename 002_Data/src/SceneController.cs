/*
 * Base for every scene's controller. On Awake it registers itself as Current; it then locks input
 * while the subclass's LoadSceneRoutine and the entry transition run, unlocks, and calls
 * OnSceneLoaded. MoveScene plays the target scene's exit transition, lets the subclass finish in
 * BeforeSceneMove, clears loaders, UI and assets, and loads the next scene asynchronously. The
 * controller also routes the Android back key and drops gesture touches that land on NGUI widgets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using ZaldeTia;

public abstract class SceneController : MonoBehaviour
{
	UICamera NGUICamera;

	bool movingScene = false;
	bool isInputLocked = false;

	protected TransitionBase transitioner;

	[SerializeField] LayerMask NGUILayer;

	public static SceneController Current  { get; private set; }
	public static string PreviousSceneName { get; private set; }

	/// <summary>
	/// True after Restart, because the scene left and the scene loaded share a name.
	/// </summary>
	public static bool IsSamePrevious { get { return PreviousSceneName == SceneManager.GetActiveScene().name; } }
	public bool Loaded { get; private set; }

	#region Mono

	protected virtual void Awake()
	{
		Current = this;
		Loaded = false;

		SetupGlobalTouchFilter();
		InitTransition();
	}

	protected virtual void InitTransition()
	{
		this.transitioner = TransitionSelector.Get(SceneManager.GetActiveScene().name);
		this.transitioner.Open(false);
	}

	/// <summary>
	/// If an error dialog appears during loading, this stops before unlocking, so input stays
	/// locked.
	/// </summary>
	IEnumerator Start()
	{
		FoxHelper.SendStartSession(SceneManager.GetActiveScene().name);
		LockInput();

		yield return null;
		yield return StartCoroutine(LoadSceneRoutine());

		if(ErrorHandler.Showing) yield break;

		yield return StartCoroutine(transitioner.Transit(true));
		UnlockInput();

		Loaded = true;
		OnSceneLoaded();
	}

	/// <summary>
    /// Update is called once per frame
    /// </summary>
	void Update()
	{
		//Android back key
		if(Input.GetKeyDown(KeyCode.Escape)
			&& Loaded
		  	&& !isInputLocked
		   	&& !SingletonBehaviour<UIManager>.Instance.IsLocked)
		{
			// The back key goes to the topmost open UI if there is one, otherwise to the scene's
			// own handler. It is ignored before loading ends and while input or UI is locked.
			var windowTop = SingletonBehaviour<UIManager>.Instance.RootNavigationController.AllTopUI;
			if (windowTop != null)
			{
				windowTop.OnEscapeKeyPress(true);
			}
			else
			{
				OnEscapeKeyPress();
			}
		}
	}
	#endregion

	#region Inherit

	protected virtual IEnumerator LoadSceneRoutine()
	{
		yield break;
	}

	protected virtual void OnSceneLoaded()
	{
		SceneContext.isUserChanged = false;
	}

	protected virtual void OnStartLoadNextScene()
	{
	}

	protected virtual IEnumerator BeforeSceneMove()
	{
		yield break;
	}

	protected virtual void OnEscapeKeyPress()
	{
	}

	public virtual void OnUpdatedOperationData()
	{
	}

	#endregion


	#region TouchFilter

	void SetupGlobalTouchFilter()
	{
		NGUICamera = UICamera.FindCameraForLayer(8);
		FingerGestures.GlobalTouchFilter = ShouldProcessTouch;
	}

	/// <summary>
	/// Rejects a touch when a ray from the NGUI camera through that point hits anything on
	/// NGUILayer, so gestures do not fire beneath widgets.
	/// </summary>
	bool ShouldProcessTouch(int fingerIndex, Vector2 position)
	{
		Ray ray = NGUICamera.GetComponent<Camera>().ScreenPointToRay(position);
		return !Physics.Raycast(ray, Mathf.Infinity, NGUILayer);
	}

	public void LockInput()
	{
		isInputLocked = true;
		FingerGestures.Instance.gameObject.SetActive(false);
		NGUICamera.useMouse = false;
		NGUICamera.useTouch = false;
	}

	public void UnlockInput()
	{
		isInputLocked = false;
		FingerGestures.Instance.gameObject.SetActive(true);
		NGUICamera.useMouse = true;
		NGUICamera.useTouch = true;
	}

	#endregion


	/// <summary>
	/// Ignored while an error dialog is showing or a move is already under way, so repeated taps
	/// load the scene only once.
	/// </summary>
	public void MoveScene(string loadScene)
	{
		if(ErrorHandler.Showing) return;
		if(movingScene) return;
		movingScene = true;

		PreviousSceneName = SceneManager.GetActiveScene().name;
		StartCoroutine(MoveSceneRoutine(loadScene));
	}

	protected virtual void OnMoveScene()
	{
	}

	IEnumerator MoveSceneRoutine(string loadScene)
	{
		OnMoveScene();

		LockInput();
		SingletonBehaviour<UIManager>.Instance.Unlock();
		
		// The exit transition is chosen by the target scene's name, so it matches the one that
		// scene opens with in InitTransition.
		yield return StartCoroutine(TransitionSelector.Get(loadScene).Transit(false));
		yield return StartCoroutine(BeforeSceneMove());

		SingletonBehaviour<AssetBundleLoader>.Instance.AbortAll();
		SingletonBehaviour<UIManager>.Instance.Clear();
		SingletonBehaviour<AssetManager>.Instance.Cleanup();

		AsyncOperation async = SceneManager.LoadSceneAsync(loadScene);
		yield return async;

		movingScene = false;
	}

	public void Restart()
	{
		MoveScene(SceneManager.GetActiveScene().name);
	}

	public void MoveIngame()
	{
		MoveScene("Ingame");
	}

	public void ReturnToTitle()
    {
        Current.MoveScene("Title");
    }


	protected virtual void OnDestroy()
	{
		FingerGestures.GlobalTouchFilter = null;
		HTTPConnectionPool.ClearConnections();
		// The next scene's requests must not wait in the queue behind the disposed ones.
		ServerApi.ClearQueue();
	}

	public virtual void OnError()
	{
		StopAllCoroutines();
	}
}
