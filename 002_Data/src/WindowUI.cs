/*
 * Base window that adds a halftone backdrop, open, close and back sounds, and an optional close
 * confirmation on top of BaseUI. On each Open with no halftone, it raises its own depth and render
 * queue by one and creates a halftone child one step below, whose click goes to
 * OnCloseButtonClicked. OnAppear opens the halftone with the same animation flag as the window,
 * and Close closes both. OnDisappear waits until the halftone has cleared the field on its own
 * disappearance before running the base handler. A single-stack navigation controller holds the
 * root UI given through SetRootUI and plays the back sound when a UI is popped.
 */
using UnityEngine;
using System.Collections;
using UniPromise;
using System;

public class WindowUI : BaseUI
{
    protected Halftone halftone;
    public bool ConfirmClose { get; set; }
    public string ConfirmMessage { get; set; } // カスタム要件のクローズ確認文言を作る際に使う
    public bool disableHalftoneClose = false; // ハーフトーンまたいだ遷移でクローズが呼ばれたくないとき用

    public string backSe = "se_common_return";
    public string openSe = "se_common_open";
    public string closeSe = "se_common_close";

    /// <summary>
    /// Sounds play only when a SoundManager singleton exists; otherwise they are skipped without
    /// error.
    /// </summary>
    protected virtual void PlayOpenSound()
    {
        if (SingletonBehaviour<SoundManager>.Exist)
            SingletonBehaviour<SoundManager>.Instance.PlaySound(openSe);
    }

    protected virtual void PlayCloseSound()
    {
        if (SingletonBehaviour<SoundManager>.Exist)
            SingletonBehaviour<SoundManager>.Instance.PlaySound(closeSe);
    }

    protected virtual void PlayBackSound()
    {
        if (SingletonBehaviour<SoundManager>.Exist)
            SingletonBehaviour<SoundManager>.Instance.PlaySound(backSe);
    }
    
	public override void Awake() 
	{
		base.Awake();
		localNavigation = new NavigationController(this, NavigationController.NavigationType.SingleStack);
		localNavigation.OnPopUI = OnPopUI;
	}

	public override void Open(bool animation)
	{
		// A call made while the window is animating is dropped, so no sound plays and no depth
		// changes.
		if (IsAnimating) return;

		if (openSe != string.Empty)
		{
			PlayOpenSound();
		}

        // Depth is taken afresh on each open, so a reopened window sits above panels opened since
        // its last open.
        BaseDepth = NextUnusedPanelDepth();

		if(this.mainPanel.renderQueue == UIPanel.RenderQueue.Automatic)
		{
			BaseRenderQueue = NextUnusedRenderQueue();
		}
		// The halftone is null on the first open and again after a close has finished, so each
		// reopen builds a new one.
		if(halftone == null)
		{
			InitializeHalftone();
		}
        // Kept so that OnAppear can open the halftone with the same animation choice as the
        // window.
        cacheOpenAnimFlag = animation;
		base.Open(animation);
	}

	public override void Close(bool animation)
	{
		if (IsAnimating) return;

		if (closeSe != string.Empty)
		{
			PlayCloseSound();
		}

        if (halftone != null)
        {
            // The callback is set before the window closes, and clearing the field is what lets
            // WaitHalftoneClose finish.
            halftone.OnDisappeared = () => halftone = null;
        }

		base.Close(animation);

		if(halftone != null) halftone.Close(animation);
	}

	protected virtual void GenerateHalftone()
	{
		halftone = SingletonBehaviour<UIManager>.Instance.GenerateUI<Halftone>();
	}
	
	/// <summary>
	/// Example: if the window got depth 10, it moves to 11 and the halftone takes 10, so the
	/// backdrop always draws just under the window; the render queue shifts the same way.
	/// </summary>
	private void InitializeHalftone()
	{
		BaseDepth = BaseDepth + 1;
        BaseRenderQueue = BaseRenderQueue + 1;
		GenerateHalftone();
		halftone.transform.parent = this.transform;
		Util.Normalize(halftone.transform);
		halftone.BaseDepth = BaseDepth - 1;
        halftone.BaseRenderQueue = BaseRenderQueue - 1;
		halftone.OnClicked = () =>
        {
            if (disableHalftoneClose == false)
            {
                OnCloseButtonClicked();
            }
		};
		// The halftone's own button sound is turned off, since its click goes through
		// OnCloseButtonClicked and then Close, which plays the window's close sound.
		halftone.buttonSe.enabled = false;
	}
    private bool cacheOpenAnimFlag;

	protected override void OnAppear()
	{
		halftone.Open(cacheOpenAnimFlag);
		base.OnAppear();
	}
	
	protected override void OnDisappear()
	{
		// Base disappearance is delayed until the halftone's close has finished, checked once per
		// frame.
		StartCoroutine(WaitHalftoneClose(base.OnDisappear));
	}
	
	private IEnumerator WaitHalftoneClose(Action finished)
	{
	    while (halftone != null)
		{
			yield return null;
		}
		finished();
	}
	
	public void OnPopUI(BaseUI ui)
	{
		if (backSe != string.Empty)
		{
			PlayBackSound();
		}
	}

	/// <summary>
	/// The child's lock buttons are copied into this window's list before it is added, and it is
	/// then pushed as the root of the local stack without animation.
	/// </summary>
	public void SetRootUI(BaseUI ui)
	{
		foreach (var i in ui.LockButtonsList)
		{
			lockButtons.Add(i);
		}
		AddChild(ui, true);
		localNavigation.PushUI(ui, false);
	}

    /// <summary>
    /// With ConfirmClose set, a custom ConfirmMessage takes priority over the default localized
    /// text, and the window closes only if the user answers OK.
    /// </summary>
    public virtual void OnCloseButtonClicked()
	{
        if (ConfirmClose)
        {
            string message = "";
            if (string.IsNullOrEmpty(ConfirmMessage))
            { 
                message = Localization.Get("Common.CheckCloseDialog.Message");
            }
            else
            {
                message = ConfirmMessage;
            }
            var window = ConfirmWindow.Generate(
                message,
                Localization.Get("Common.CheckCloseDialog.OK"),
                Localization.Get("Common.CheckCloseDialog.Cancel"));
            window.OnDisappeared = () =>
            {
                if (window.IsOK)
                {
                    Close();
                }
            };
        }
        else
        {
            Close();
        }
	}
}
