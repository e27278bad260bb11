/*
 * Popup placed at a target's position with image and message post options. Each button invokes its
 * callback if set and then closes the popup, while cancel only closes it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

public class PostLINEMenuView : BaseUI
{
    public System.Action onPostImage;
    public System.Action onPostMessage;

    public void Initialize(Transform target)
    {
        transform.position = target.position;
    }

    public void OnCancel()
    {
        Close();
    }

    public void OnPostImageButton()
    {
        if (onPostImage != null) onPostImage();
        Close();
    }

    public void OnPostMessageButton()
    {
        if (onPostMessage != null) onPostMessage();
        Close();
    }
}
