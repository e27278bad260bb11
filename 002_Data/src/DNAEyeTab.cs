/*
 * Switches between the left and right eye tabs in DNA editing. The selected tab's button is
 * disabled and shows its active sprite, while the other stays clickable and shows its disabled
 * sprite. Clicks update CurrentDNAEyeTabType and notify the callback assigned through
 * OnTabChanged.
 */
using System;
using UnityEngine;

/// <summary>
/// DNA編集で両目の解放タブ切り替えを行うクラス
/// </summary>
public class DNAEyeTab : MonoBehaviour
{
    public enum DNAEyeTabType
    {
        LeftEye,
        RightEye,
    }

    [SerializeField]
    private UIButton leftEyeButton;

    [SerializeField]
    private UISprite leftEyeActive;

    [SerializeField]
    private UISprite leftEyeDisable;

    [SerializeField]
    private UIButton rightEyeButton;

    [SerializeField]
    private UISprite rightEyeActive;

    [SerializeField]
    private UISprite rightEyeDisable;

    private Action<DNAEyeTabType> onTabChanged;

    public DNAEyeTabType CurrentDNAEyeTabType = DNAEyeTabType.LeftEye;

    public Action<DNAEyeTabType> OnTabChanged { set { onTabChanged = value; } }

    public void Initialize()
    {
        // Selects the left tab visually only; it neither sets CurrentDNAEyeTabType nor raises the
        // callback.
        EyeTabActive(true);
    }

    public void OnLeftEyeClicked()
    {
        EyeTabActive(true);
        CurrentDNAEyeTabType = DNAEyeTabType.LeftEye;
        if (onTabChanged != null) onTabChanged(CurrentDNAEyeTabType);
    }

    public void OnRightEyeClicked()
    {
        EyeTabActive(false);
        CurrentDNAEyeTabType = DNAEyeTabType.RightEye;
        if (onTabChanged != null) onTabChanged(CurrentDNAEyeTabType);
    }

    /// <summary>
    /// When isLeft is true the left tab is the selected one; every element is set, so both tabs
    /// always end in opposite states.
    /// </summary>
    private void EyeTabActive(bool isLeft)
    {
        leftEyeButton.isEnabled = !isLeft;
        leftEyeActive.gameObject.SetActive(isLeft);
        leftEyeDisable.gameObject.SetActive(!isLeft);

        rightEyeButton.isEnabled = isLeft;
        rightEyeActive.gameObject.SetActive(!isLeft);
        rightEyeDisable.gameObject.SetActive(isLeft);
    }
}
