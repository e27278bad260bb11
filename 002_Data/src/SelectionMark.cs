/*
 * Toggles the active state of a child marker object each time a button calls OnClicked, and
 * reports the new state to an optional callback. Selected reads and writes that marker's own
 * active flag directly.
 */
using System;
using UnityEngine;

/// <summary>
/// 選択状態を示すマークのクラスです。
/// OnClickedアクションを記述しているボタンにアタッチして使用してください。
/// </summary>
public class SelectionMark : MonoBehaviour
{
    [SerializeField]
    private GameObject selection;

    private Action<bool> onClicked;
    
    /// <summary>
    /// OnClickedアクションをセットします。
    /// </summary>
    /// <param name="onClicked">OnClickedアクション</param>
    public void Initialize(Action<bool> onClicked = null)
    {
        this.onClicked = onClicked;
    }
    
    public bool Selected
    {
        get { return selection.activeSelf; }
        set { selection.SetActive(value); }
    }
    
    /// <summary>
    /// クリックされた時の動作を記載します。
    /// ボタンのOnClickアクションに設定してください。
    /// </summary>
    public void OnClicked()
    {
        // While the component is disabled, clicks are ignored: the marker does not toggle and the
        // callback is not invoked.
        if (!enabled) return;
        
        Selected = !selection.activeSelf;
        onClicked?.Invoke(Selected);
    }

}
