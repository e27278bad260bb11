/*
 * Base for cut-in windows. ReceiveSettings stores the cut-in type, routes the window's
 * disappearance to onWindowClose and starts a timer of animationTime seconds. Close is ignored
 * until that timer ends. The halftone is off from appearance until the timer ends, and with
 * isAutoClose the window then closes itself.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// カットインのベースクラス
/// </summary>
public abstract class CutinWindowBase : WindowUI
{
    [SerializeField]
    private bool isAutoClose;

    protected CutinType type;

    protected bool finished;

    [SerializeField]
    private float animationTime = 1f;

    /// <summary>
    /// 実際にウィンドウが閉じたあとのコールバック
    /// </summary>
    public Action onWindowClose;

    protected void ReceiveSettings(CutinType cutinType)
    {
        type = cutinType;
        // Assigning OnDisappeared here replaces any earlier handler, so subclasses register for
        // closing through onWindowClose instead.
        OnDisappeared = Disappeared;
        finished = false;
        StartCoroutine(WaitAnimation());
    }


    protected override void PlayOpenSound()
    {
        SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate(this.openSe);
    }

    protected override void OnAppear()
    {
        base.OnAppear();
        halftone.IsEnabled = false;
    }

    private IEnumerator WaitAnimation()
    {
        yield return new WaitForSeconds(animationTime);
        halftone.IsEnabled = true;
        finished = true;
        if (isAutoClose)
        {
            Close();
        }
    }

    public override void Close(bool animation)
    {
        // A close request that comes before the timer ends is dropped, not queued, so the player
        // must close again afterwards.
        if (!finished)
        {
            return;
        }
        base.Close(animation);
    }

    /// <summary>
    /// ウィンドウがクローズしたときに呼ばれる
    /// </summary>
    private void Disappeared()
    {
        if (onWindowClose != null)
        {
            onWindowClose();
        }
    }
}
