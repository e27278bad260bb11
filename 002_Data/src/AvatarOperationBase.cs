/*
 * Base for avatar action widgets: Initialize only stores the avatar, while assigning Avatar stores
 * it and also runs the subclass's UpdateWidget.
 */
using UnityEngine;

/// <summary>
/// アバター操作系ウィジェットの基底クラス
/// </summary>
public abstract class AvatarOperationBase : MonoBehaviour
{
    protected AvatarModel avatar;
    public AvatarModel Avatar
    {
        get
        {
            return avatar;
        }
        set
        {
            avatar = value;
            UpdateWidget();
        }
    }

    public void Initialize(AvatarModel avatar)
    {
        this.avatar = avatar;
    }

    protected abstract void UpdateWidget();
}
