/*
 * Downloads an image from a URL into a UITexture. LoadImage first destroys any texture this
 * component made earlier and can show a loading icon under the texture object. When the
 * ImageRequest finishes, the icon is cleared, the new texture is shown and onLoadFinish is called.
 */
using System;
using UnityEngine;
using ZaldeTia;
using UniRx;

/// <summary>
/// NGUI系のクラスで画像を外から差し替えるためのクラス
/// </summary>
public class BannerLoader : MonoBehaviour
{
    [SerializeField]
    private UITexture texture;
    private Texture2D texture2d;
    public Action onLoadFinish;
    [SerializeField]
    private int textureW = 340;
    [SerializeField]
    private int textureH = 390;

    public void LoadImage(string imageUrl, bool enableLoadingIcon = true)
    {
        UnloadTexture();

        // 準備中のアイコン行動
        if (enableLoadingIcon)
        {
            LoadingIcon.InstantiateTo(texture.gameObject, false);
        }

        Action<Texture2D> finishLoadImage = delegate(Texture2D texture2d) {
            // 準備中のアイコン行動
            Util.DeleteAllChildren ( texture.gameObject.transform );
            SetTexture(texture2d);
            if (onLoadFinish != null)
            {
                onLoadFinish();
            }
        };

        // AddTo ties the request to this component, so it is disposed when the object is
        // destroyed.
        new ImageRequest(new Uri(imageUrl), textureW, textureH, TextureFormat.ARGB32, finishLoadImage).Send().AddTo(this);
    }

    private void SetTexture(Texture2D tex)
    {
        texture2d = tex;
        texture.mainTexture = texture2d;
        texture.enabled = true;
    }

    private void UnloadTexture()
    {
        if (texture2d != null)
        {
            texture.mainTexture = null;
            // The texture is destroyed only if one is held. The UITexture is disabled either way,
            // so nothing shows until the next load finishes.
            UnityEngine.Object.DestroyImmediate(texture2d);
            texture2d = null;
        }

        this.texture.enabled = false;
    }

    void OnDestroy()
    {
        UnloadTexture();
    }
}
