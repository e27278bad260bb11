/*
 * Shows an avatar's generated icon on this object's UITexture. Setting Model asks
 * AvatarIconManager for an icon and retains it until the model is cleared or replaced, or the
 * object is destroyed. A loading indicator is shown until the icon reports ready; then the icon's
 * texture is copied in and onSuccess runs.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class AvatarIconView : MonoBehaviour
{
    AvatarModel model;
    AvatarIcon icon;
    UITexture iconTexture;
    UITexture IconTexture
    {
        get
        {
            // The texture is looked up once and fixed at 92 by 112 on first access.
            if(iconTexture == null)
            {
                iconTexture = GetComponent<UITexture>();
                iconTexture.width = 92;
                iconTexture.height = 112;
            }
            return iconTexture;
        }
    }

    public AvatarModel Model
    {
        set
        {
            this.model = value;
            if (model != null)
            {
                GenerateIcon();
            }
            else
            {
                ReleaseIcon();
            }
        }
    }

    public Action onSuccess;

    void GenerateIcon()
    {
        ReleaseIcon();
        icon = SingletonBehaviour<AvatarIconManager>.Instance.Generate(model);
        icon.Retain();

        var loadingIcon = LoadingIcon.InstantiateTo(gameObject, true, LoadingIcon.Type.Default);
        icon.OnReady = () => {
            // Unity's null check turns true once this view is destroyed, so the loading indicator
            // is only removed while the view still exists.
            if(this != null)
            {
                loadingIcon.Destroy();
            }
            if (icon != null && IconTexture != null)
            {
                iconTexture.mainTexture = icon.Texture;
                if (onSuccess != null && onSuccess.Target != null && !onSuccess.Target.Equals(null))
                {
                    onSuccess();
                }
            }
        };
    }

    void ReleaseIcon()
    {
        if (icon == null)
        {
            return;
        }

        IconTexture.mainTexture = null;
        icon.Release();
        icon = null;
    }

    void OnDestroy()
    {
        ReleaseIcon();
    }

    public void ToneDown()
    {
        IconTexture.color = Color.gray;
    }

    public void ToneUp()
    {
        IconTexture.color = Color.white;
    }
}
