using UnityEngine;
using System;

/// <summary>
/// AvatarListWindow上の表示用タブ
/// </summary>
public class AvatarListTab : MonoBehaviour
{
    /// <summary>
    /// 人数割合
    /// </summary>
    [SerializeField]
    protected UILabel countLabel;

    /// <summary>
    /// off用タブ
    /// </summary>
    [SerializeField]
    protected UISprite tabOff;

    /// <summary>
    /// on用タブ
    /// </summary>
    [SerializeField]
    protected UISprite tabOn;

    /// <summary>
    /// タブが有効かどうか
    /// </summary>
    protected bool isEnabled = false;

    /// <summary>
    /// 現在の子供達の人数
    /// </summary>
    protected int? avatarCount;

    /// <summary>
    /// タップしたときの処理
    /// </summary>
    protected Action onSelect;

    /// <summary>
    /// 基本情報を初期化
    /// </summary>
    /// <param name="onSelect"></param>
    public void Initialize(Action onSelect)
    {
        // Redraws at once, so the label reads CountNotSet until SetCount is called.
        this.onSelect = onSelect;
        UpdateVisual();
    }

    /// <summary>
    /// 子供の人数をセットする
    /// </summary>
    /// <param name="count"></param>
    public void SetCount(int count)
    {
        avatarCount = count;
        UpdateVisual();
    }

    /// <summary>
    /// 有効にする
    /// </summary>
    /// <param name="flag"></param>
    public void SetActive(bool flag)
    {
        // Sets only the on/off look and text variant, not the GameObject's active state.
        isEnabled = flag;
        UpdateVisual();
    }

    /// <summary>
    /// 表示状態を更新
    /// </summary>
    public virtual void UpdateVisual()
    {
        // Exactly one of the on and off sprites is visible.
        tabOff.gameObject.SetActive(!isEnabled);
        tabOn.gameObject.SetActive(isEnabled);

        if (avatarCount != null)
        {
            countLabel.text = Localization.Format("AvatarListView.Tab.Count", avatarCount.Value);
        }
        else
        {
            countLabel.text = Localization.Get("AvatarListView.Tab.CountNotSet");
        }
    }

    /// <summary>
    /// Private but invoked by NGUI's OnClick message on tap, so renaming it breaks tapping.
    /// </summary>
    private void OnClick()
    {
        if (onSelect != null)
        {
            onSelect();
        }
    }
}
