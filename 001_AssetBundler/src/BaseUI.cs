/*
 * Opens and closes an NGUI-based screen along one shared path. Open and Resume go through Show,
 * and Close and Suspend go through Hide; each blocks input with a lock panel and then either
 * drives an Animator or finishes at once. With an Animator, AnimatorEventHandler reports reaching
 * the Shown or Hidden state, which runs OnAppear (unlock, re-enable lockButtons) or OnDisappear
 * (apply closeAction). temporaryClose marks a Suspend, so a Destroy-type UI is only deactivated
 * and can be resumed later. The depth helpers shift every child panel relative to a base depth, so
 * nested UIs draw above their parents.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

/// <summary>
/// NGUIをベースとしたUI基本クラス。
/// </summary>
public class BaseUI : MonoBehaviour
{

	/// <summary>
	/// Used by NextUnusedRenderQueue: with no panels it returns 3000; otherwise it returns the
	/// highest startingRenderQueue plus 100.
	/// </summary>
	private const int defaultRenderQueue = 3000;
	private const int incrementRenderQueue = 100;

	/// <summary>
	/// UIを閉じた時の処理の種類。
	/// </summary>
	public enum CloseType
	{
		/// <summary>
		/// 破棄する。
		/// </summary>
		Destroy,
		/// <summary>
		/// 非アクティブにする。
		/// </summary>
		Disable,
		/// <summary>
		/// 何もしない。
		/// </summary>
		None,
	}

	/// <summary>
	/// このUIの基準となる深度。SetBaseDepthで基準深度を設定すると、
	/// 子要素全ての深度は基準深度に相対して設定される。
	/// </summary>
	private int baseDepth;
	/// <summary>
	/// Filled by the Animator property on each access; Show reads this field right after that
	/// property has populated it.
	/// </summary>
	private Animator animator;
	private AnimatorEventHandler eventHandler;
	/// <summary>
	/// Set by Show just before SetActive(true), so the OnEnable that SetActive triggers skips
	/// StateSync; OnEnable clears it again.
	/// </summary>
	private bool showCalled;

	/// <summary>
	/// 一時的に閉じているUIにはtrue
	/// </summary>
	protected bool temporaryClose;

	/// <summary>
	/// UIのアニメーション中はtrue
	/// </summary>
	protected bool isAnimating;

	/// <summary>
	/// UIとしてのメインのPanel(ユーザーが作成する)
	/// </summary>
	protected UIPanel mainPanel;

	/// <summary>
	/// UI操作を無効にするためのPanel(自動追加される)
	/// </summary>
	protected UIPanel lockPanel;

	/// <summary>
	/// UI閉じた時の動作
	/// </summary>
	public CloseType closeAction;

    public System.Action OnAppeared;
    public System.Action OnDisappearing;
    public System.Action OnDisappeared;

    /// <summary>
    /// MonoBehaviourのAwakeで自動で開くか
    /// </summary>
    public bool openOnAwake;

    /// <summary>
    /// オープン時にMonoBehaviorのActiveをtrueにするか
    /// </summary>
    public bool dontActiveFalseOnAwake;

    /// <summary>
    /// NavigationController
    /// </summary>
    public NavigationController navigation;

    public NavigationController localNavigation;

    [SerializeField]
    private UITheme theme;

    [SerializeField]
    protected List<UIButton> lockButtons;

    public bool disableBackButton = true;

    /// <summary>
    /// OnStateChanged compares these full-path hashes. The controller must have states at these
    /// paths, or OnAppear/OnDisappear never run and isAnimating and the lock stay on.
    /// </summary>
    private static readonly string showStateName = "Base Layer.Shown";
    private static readonly string hideStateName = "Base Layer.Hidden";
    private static readonly int showState = Animator.StringToHash(showStateName);
    private static readonly int hideState = Animator.StringToHash(hideStateName);
    /// <summary>
    /// Trigger names that must exist as parameters in the Animator controller.
    /// </summary>
    protected static readonly string showTrigger = "show";
    protected static readonly string hideTrigger = "hide";
    protected static readonly string suspendTrigger = "suspend";
    protected static readonly string resumeTrigger = "resume";

    public bool AlreadyDestroyed()
    {
        // Unity's overloaded == reports a destroyed component as null even while the C# reference
        // still exists.
        return this == null;
    }

	public virtual void Awake()
	{
        // Transform.Find without a slash only searches direct children.
        var panel = transform.Find("MainPanel");
		if (panel != null) {
			mainPanel = panel.GetComponent<UIPanel>();
		}

        if (mainPanel == null) {
            Debug.LogWarning(gameObject.name + " does not have 'MainPanel'.");
		}

        // Buttons start disabled and are re-enabled only in OnAppear.
        LockButtons();

        if (!dontActiveFalseOnAwake) {
		    // The UI starts hidden; Show reactivates it.
		    gameObject.SetActive(false);
        }

        if (openOnAwake) {
            Open();
        }
    }

    public UIPanel MainPanel
    {
        get {
            return mainPanel;
        }
    }

    /// <summary>
	/// UIに含まれすべてのパネルの深度の基準を設定する。
    /// </summary>
    public int BaseDepth {
        get {
			return baseDepth;
		}
        set {
            // Shifts by the difference, so relative depths are kept: base 0 with panels at 0 and
            // 2, set to 5, gives 5 and 7.
            int offset = value - baseDepth;
            baseDepth = value;
			var allPanels = Util.GetAllComponents<UIPanel>(gameObject);
            foreach (var panel in allPanels) {
				panel.depth += offset;
			}
		}
	}

    /// <summary>
    /// UIに含まれるすべてのパネルの最大深度を取得する
    /// </summary>
    public int MaxDepth {
        get {
			// Starting at 0 means all-negative depths report 0.
			var maxD = 0;
			var allPanels = Util.GetAllComponents<UIPanel>(gameObject);
            foreach (var panel in allPanels) {
		        // The lock panel's depth is raised above everything else, so it must not count
		        // toward the maximum.
		        if (panel.gameObject.tag == "LockObject") continue;
				if (maxD < panel.depth) {
                    maxD = panel.depth;
				}
            }
            return maxD; 
        }
	}

	/// <summary>
    /// UIメインのパネルのベースレンダーキューのオフセットを設定する。
	/// </summary>
	public int BaseRenderQueue
	{
		get {
            return mainPanel.startingRenderQueue;
		}
		set {
            // startingRenderQueue only applies in NGUI's StartAt mode.
            mainPanel.renderQueue = UIPanel.RenderQueue.StartAt;
			mainPanel.startingRenderQueue = value;
		}
	}

	/// <summary>
	/// ロックボタンリストを取得する
	/// </summary>
	public List<UIButton> LockButtonsList {
		get {
			return lockButtons;
		}
	}

	#region Animation

	/// <summary>
	/// Animatorを取得し、Eventハンドラを設定する。
	/// </summary>
	/// <value>The animator.</value>
	private Animator Animator {
		get {
			// Looked up on every access; it also adds an AnimatorEventHandler when one is missing
			// and rebinds OnStateChanged, so any use of this property wires the callbacks.
			animator = GetComponent<Animator>();
			eventHandler = GetComponent<AnimatorEventHandler>();

			if (animator != null && eventHandler == null) {
				eventHandler = gameObject.AddComponent<AnimatorEventHandler>();
			}

			if (eventHandler != null) {
				eventHandler.OnStateChanged = OnStateChanged;
			}
				
			return animator;
		}
	}

	/// <summary>
	/// State変更イベントハンドラ
	/// </summary>
	/// <param name="prev">Previous.</param>
	/// <param name="current">Current.</param>
	private void OnStateChanged(AnimatorStateInfo prev, AnimatorStateInfo current)
	{
        // Any other state change is ignored.
        if (current.fullPathHash == showState)
        {
            OnAppear();
        }
        else if (current.fullPathHash == hideState)
        {
            OnDisappear();
        }
	}
			
	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	/// <value>アニメーション中であればtrue</value>
	public bool IsAnimating {
		get {
			return isAnimating;
		}
	}
	#endregion

    /// <summary>
	/// 別のUIを自身の子として追加する
    /// </summary>
    /// <param name="ui">子要素として追加するUI</param>
    public void AddChild(BaseUI ui, bool reparent = true)
    {
        // Placing the child under mainPanel when present keeps it inside the main panel's
        // hierarchy.
        if (reparent) {
            if (mainPanel != null) {
                ui.transform.parent = mainPanel.transform;
            } else {
                ui.transform.parent = this.transform;
            }
            Util.Normalize(ui.transform);
        }

        // One above this UI's base depth. The child's BaseDepth setter shifts all of its panels by
        // that offset.
        ui.BaseDepth = BaseDepth + 1;

        // A child keeps its own theme if it already has one.
        if (ui.Theme == null) {
            ui.Theme = this.Theme;
        }
    }

    /// <summary>
    /// UIを表示する。
    /// </summary>
    public void Open()
    {
        Open(true);
    }

    public void Close()
    {
        Close(true);
    }

    /// <summary>
    /// ESCキーが押された時の挙動
    /// </summary>
    public bool OnEscapeKeyPress()
    {
        return OnEscapeKeyPress(true);
    }
			
    /// <summary>
    /// UIを表示する。
    /// </summary>
    public virtual void Open(bool animation)
    {
		// Runs before Show, so WillAppear overrides already see the inherited theme.
		InheritThemeFromNavigation();
		Show(animation, false);
    }

    public virtual void Resume(bool animation)
    {
		temporaryClose = false;
		Show(animation, true);
    }

	/// <summary>
	/// UIを閉じる
	/// </summary>
	/// <param name="animation">アニメーションを行うか</param>
	public virtual void Close(bool animation)
	{
        temporaryClose = false;
        // RemoveUI also clears navigation, so a Close triggered from PopUI does not remove the UI
        // twice.
        if (navigation != null) {
            navigation.RemoveUI(this);
        }
        Hide(animation, false);
    }

	public virtual void Suspend(bool animation)
	{
		temporaryClose = true;
		Hide(animation, true);
	}

    /// <summary>
    /// ESCキーが押下された時の処理
    /// </summary>
    /// <param name="animation">アニメーションしながら</param>
    public virtual bool OnEscapeKeyPress(bool animation)
    {
        // ESCキー無効時
        if (disableBackButton) return false;
        // アニメーション中は何もしない
        if (IsAnimating) return false;

        // Only the topmost UI across nested navigations pops its stack; any other UI just closes
        // itself.
        if (navigation != null && navigation.AllTopUI == this) {
            navigation.Back(animation);
        } else {
            Close(animation);
        }
        return true;
    }

    /// <summary>
    /// UIを表示する。
    /// </summary>
    /// <param name="animation">アニメーションしながら</param>
	private void Show(bool animation, bool resume)
	{
        // The this == null check catches a destroyed component.
        if (this == null || gameObject == null) return;

        showCalled = true;
	    gameObject.SetActive(true);
        // Must come after SetActive(true), because LockUI returns early while the object is
        // inactive.
        LockUI();
        WillAppear();
		if (Animator != null) {
			// Stays true until the state handler calls OnAppear.
			isAnimating = true;
			if (animation) {
				animator.SetTrigger(!resume ? showTrigger : resumeTrigger);
			} else {
				// Jumps straight to the Shown state; completion still arrives through the
				// state-change event.
				Animator.Play(showState);
			}
		} else {
			// With no Animator, showing completes synchronously.
			OnAppear();
        }
        if (mainPanel != null) {
            mainPanel.Refresh();
        }
    }

    /// <summary>
    /// UIを閉じる
    /// </summary>
    /// <param name="animation">アニメーションしながら</param>
	private void Hide(bool animation, bool suspend)
    {
        if (this == null || gameObject == null) return;

        LockUI();
        WillDisappear();
        LockButtons();
        if (Animator != null) {
			isAnimating = true;
			if (animation) {
                Animator.SetTrigger(!suspend ? hideTrigger : suspendTrigger);
			} else {
				Animator.Play(hideState);
            }
        } else {
            OnDisappear();
        }
        if (mainPanel != null)
        {
            mainPanel.Refresh();
        }
    }

    /// <summary>
    /// MonoBehaviorのEnableの時にステートの同期を行うか
    /// </summary>
    public bool SyncStateOnEnable { get; set; }

    /// <summary>
    /// enabledがtrueになったときに行われる処理
    /// </summary>
    protected virtual void OnEnable()
    {
        // Only a re-enable not caused by Show resyncs, and only if opted in.
        if (!showCalled && SyncStateOnEnable) {
            StateSync();
        }
        showCalled = false;
    }


    private void StateSync()
    {
        if (Animator != null) {
            // Snaps the animator to the Shown or Hidden state without triggers, based on whether
            // the object is active.
            if (IsOpen) {
                Animator.Play(showState);
            } else {
                Animator.Play(hideState);
            }
        }
    }

	/// <summary>
	/// UIが現れる前の処理
	/// </summary>
	protected virtual void WillAppear()
	{}

	/// <summary>
	/// UIが消える前の処理
	/// </summary>
	protected virtual void WillDisappear()
	{
        if (OnDisappearing != null) {
            OnDisappearing();
        }
    }

	/// <summary>
	/// UIが現れた後の処理
	/// </summary>
	protected virtual void OnAppear()
    {
        // Clears the animating flag, removes the input lock, re-enables buttons, then notifies
        // listeners.
        isAnimating = false;
        UnlockUI();
        UnlockButtons();
        if (OnAppeared != null) {
            OnAppeared();
        }
    }

	/// <summary>
	/// UIが消えたあとの処理
	/// </summary>
	protected virtual void OnDisappear()
	{
        isAnimating = false;
        // Destroy: a suspended UI is only deactivated so Resume can reopen it; a closed one is
        // destroyed. Disable always deactivates. None leaves the object active.
        switch (closeAction)
        {
            case CloseType.Destroy:
                if (temporaryClose) {
                    gameObject.SetActive(false);
                } else {
                    Destroy(gameObject);
                }
                break;
            case CloseType.Disable:
                gameObject.SetActive(false);
                break;
            case CloseType.None:
                break;
        }

        // Runs even after Destroy, since Unity destroys objects at the end of the frame.
        if (OnDisappeared != null) {
            OnDisappeared();
        }
    }

	/// <summary>
	/// UIのオブジェクトがActiveかどうかを取得する。
	/// </summary>
	/// <value><c>true</c> if is open; otherwise, <c>false</c>.</value>
	public bool IsOpen {
		get {
			// Uses activeSelf, so a UI under an inactive parent still reports open.
			return gameObject.activeSelf;
		}
	}

	/// <summary>
	/// テーマを取得
	/// </summary>
	public UITheme Theme {
		get {
			return theme;
		}
		protected set {
			theme = value;
		}
	}

    	/// <summary>
	/// NavigationControllerからテーマを継承する
	/// </summary>
	private void InheritThemeFromNavigation()
	{
		if (Theme != null) {
			// 既にテーマが設定されていれば何もしない
			return;
		}

		if (navigation == null) {
			return;
		}

		// Position in the navigation stack; the UI before it serves as the parent.
		var index = navigation.UIs.IndexOf(this);
		// Index 0 never inherits; the second entry or later takes the previous UI's
		// theme.
		if (index < 1) {
			return;
		}

		var parentUI = navigation.UIs[index - 1];
		if (parentUI == null) {
			return;
		}
		if (parentUI.Theme == null) {
			return;
		}

		Theme = parentUI.Theme;
	}


    /// <summary>
    /// メインパネルの範囲を取得する
    /// </summary>
    public virtual Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, Vector3.one);
    }

	/// <summary>
	/// ロックオブジェクトを作成する
	/// </summary>
	private void GenerateLock()
	{
        // Without mainPanel no lock is built, and lockPanel stays null.
        if (mainPanel == null) return;

		var lockObj = new GameObject("Lock");
		{
			// The lock object is tagged LockObject so MaxDepth skips it.
			lockObj.layer = LayerMask.NameToLayer("NGUI");
			lockObj.tag = "LockObject";
			lockPanel = lockObj.AddComponent<UIPanel>();
		}

		var collider = new GameObject("Collider");
		{
			collider.layer = LayerMask.NameToLayer("NGUI");
			Util.Reparent(lockObj, collider);
            Util.Reparent(mainPanel.gameObject, lockObj);
			collider.AddComponent<BoxCollider>();
			var widget = collider.AddComponent<UIWidget>();
            // The collider widget matches the bounds of mainPanel's widgets, so the box collider
            // covers the panel area. Sizes are truncated: a width of 100.7 becomes 100.
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(mainPanel.transform, false);
            widget.transform.localPosition = bounds.center;
            widget.width  = (int)bounds.size.x;
            widget.height = (int)bounds.size.y;				
            NGUITools.UpdateWidgetCollider(collider);
		}
	}

    private IEnumerator UpdateLockDepth()
    {
        // Waits until the end of the frame, so panel depths changed later in the same frame are
        // included.
        yield return new WaitForEndOfFrame();
        var panels = mainPanel.gameObject.GetComponentsInChildren<UIPanel>();
        var max = this.mainPanel.depth;
        foreach (UIPanel p in panels)
        {
            max = Mathf.Max(max, p.depth);
        }

        // One above the highest panel: mainPanel at 5 with a child at 7 puts the lock at 8.
        lockPanel.depth = max + 1;
    }

	/// <summary>
	/// UI操作を無効化する
	/// </summary>
	protected void LockUI()
	{
        // アニメーション開始時にはすでに非アクティブになっているので
        if (!gameObject.activeInHierarchy) return;

		if (lockPanel == null) {
			// ロック用のオブジェクトがなければ初回は自動生成する
			GenerateLock();
        }

        // Still null when GenerateLock had no mainPanel; locking is then skipped.
        if (lockPanel != null) {
            lockPanel.gameObject.SetActive(true);
            StartCoroutine(UpdateLockDepth());
		}
    }

	/// <summary>
	/// UI操作の無効化を解除する
	/// </summary>
	protected void UnlockUI()
	{
		if (lockPanel == null) {
			// ロック用のオブジェクトがなければ初回は自動生成する
			GenerateLock();
		}

		if (lockPanel != null) {
			// Reset to 0 while hidden; the next LockUI recalculates the depth.
			lockPanel.depth = 0;
			lockPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ボタンの無効化
	/// </summary>
	protected void LockButtons()
	{
		ButtonEnableControl(false);
	}

	/// <summary>
	/// ボタンの無効化解除
	/// </summary>
	protected void UnlockButtons()
	{
		ButtonEnableControl(true);
	}

	/// <summary>
	/// ボタン操作のイネーブル状態を制御する
	/// </summary>
	/// <param name="enable">イネーブル状態</param>
	private void ButtonEnableControl(bool enable)
	{
		foreach (var button in lockButtons) {
			// Null entries in the serialized list are skipped.
			if (button == null) {
				continue;
			}
			button.isEnabled = enable;
		}
    }

    /// <summary>
    /// アニメーションを変更する
    /// </summary>
    /// <param name="anime">アニメーション</param>
    public void ChangeAnimation(RuntimeAnimatorController anime)
    {
        if (Animator != null) {
            // Keeps the current state, swaps the controller, rebinds, and replays the same state
            // so the visible state persists.
            var state = animator.GetCurrentAnimatorStateInfo(0);
            animator.runtimeAnimatorController = anime;
            animator.Rebind();
            animator.Play(state.fullPathHash);
            eventHandler.Reset();
        }
    }

    public static int NextUnusedPanelDepth()
    {
        return UIPanel.nextUnusedDepth;
    }

    public static int NextUnusedRenderQueue()
    {
        // Scans every NGUI panel: queues 3000 and 3200 give 3300.
        int maxQ = int.MinValue;
        foreach (var panel in UIPanel.list) {
            maxQ = Mathf.Max(maxQ, panel.startingRenderQueue);
        }
        return maxQ != int.MinValue ? maxQ + incrementRenderQueue : defaultRenderQueue;
    }


}
