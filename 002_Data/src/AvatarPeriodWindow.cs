/*
 * Presents a window where the player picks a period option for an avatar. Generate opens the
 * window through UIManager and fills it, and each option becomes an AvatarPeriodItem in a grid. A
 * pick goes to onSelect together with this window and the option id. Depending on selectWithClose,
 * the window closes after each pick or stays open for more picks.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// 委任期間の選択ウインドウを定義するクラス
/// </summary>
public class AvatarPeriodWindow : WindowUI
{
    [SerializeField]
    private UIAvatarView    avatarView;
    [SerializeField]
    private UILabel         commentLabel;
    [SerializeField]
    private UILabel         messageLabel;
    [SerializeField]
    private Prefab          itemPrefab;
    [SerializeField]
    private UIGrid          itemGrid;

    /// <summary>
    /// Receives the window itself and the chosen option's id. It can be set after Generate returns,
    /// because items only call back when clicked.
    /// </summary>
    public Action<AvatarPeriodWindow, int> onSelect;

    private bool selectWithClose = true;

    /// <summary>
    /// Shortcut overload that plays the idle animation.
    /// </summary>
    public static AvatarPeriodWindow Generate(AvatarModel avatar, string comment, string message, IEnumerable<AvatarPeriodOption> options, bool selectWithClose = true)
    {
        return Generate(avatar, comment, message, options, AnimationRequest.Idle(), selectWithClose);
    }

    /// <summary>
    /// 委任期間選択ウインドウを生成
    /// </summary>
    /// <param name="avatar">表示させるアバター</param>
    /// <param name="comment">吹き出しに表示させるコメント</param>
    /// <param name="message">期間オプションの上に表示するメッセージ</param>
    /// <param name="options">期間オプション表示用の情報</param>
    /// <param name="animRequest">アバターアニメーション情報</param>
    /// <param name="selectWithClose">期間選択ボタンを押すたびに、ウィンドウを閉じるかどうか</param>
    /// <returns></returns>
    public static AvatarPeriodWindow Generate(AvatarModel avatar, string comment, string message, IEnumerable<AvatarPeriodOption> options, AnimationRequest animRequest, bool selectWithClose = true)
    {
        AvatarPeriodWindow avatarPeriodWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarPeriodWindow>();
        avatarPeriodWindow.Initialize(avatar, comment, message, options, animRequest, selectWithClose);

        return avatarPeriodWindow;
    }

    private void Initialize(AvatarModel avatar, string comment, string message, IEnumerable<AvatarPeriodOption> options, AnimationRequest animRequest, bool selectWithClose)
    {
        this.selectWithClose = selectWithClose;

        avatarView.Load(avatar);
        avatarView.Control.ChangeAnimation(animRequest);
        commentLabel.text = comment;
        messageLabel.text = message;

        int index = 0;
        foreach (var option in options)
        {
            AvatarPeriodItem avatarItem = itemPrefab .InstantiateTo<AvatarPeriodItem>(itemGrid.transform);
            // Gives each item a four-digit suffix from its position, for example "_0007" for the
            // eighth option.
            avatarItem.name += "_" + index.ToString("D4");
            avatarItem.Initialize(option);
            avatarItem.onSelect = OnSelect;
            index++;
        }

        // Lays out the newly added items right away.
        itemGrid.repositionNow = true;
        itemGrid.Reposition();
    }

    private void OnSelect(int id)
    {
        // The callback runs before Close, so a handler sees the window while it is still open.
        if (onSelect != null) onSelect(this, id);
        if (selectWithClose)  Close();
    }

    /// <summary>
    /// ウィンドウの閉じる用ボタンで呼ばれる
    /// </summary>
    public void OnCloseButton()
    {
        base.Close();
    }
}
