/*
 * Last creation step: the OK button disables itself so it can only be pressed once, then tells
 * AvatarCreateController that avatar creation has ended.
 */
using UnityEngine;

public class AvatarCreateStartView : BaseUI
{
    #region [Property & Field] Unity
    [SerializeField] private UIButton okButton;
    #endregion

    #region [Public Methods] Unity
    public void OnOkButton()
    {
        this.okButton.isEnabled = false;
        AvatarCreateController.Instance.OnAvatarCreateEnd();
    }
    #endregion
}
