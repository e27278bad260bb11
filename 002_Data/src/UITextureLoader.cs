/*
 * Loads a texture from an AssetBundle into the UITexture on the same object and shows a loading
 * icon meanwhile. The last requested path is remembered, so a repeated request is skipped unless
 * forced. Each held texture is returned to AssetBundleLoader when it is replaced or when the
 * component is destroyed.
 */
using UnityEngine;

/// <summary>
/// NGUIのテクスチャUIに画像を読み込んで差し替えるスクリプト
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UITextureLoader : MonoBehaviour
{
    private UITexture uiTexture;
    private LoadingIcon loadingIcon;
    private Texture2D texture;
    private string loadedPath;

    /// <summary>
    /// AssetBundleからテクスチャを読み込む
    /// </summary>
    /// <param name="path"></param>
    public void Load(string path, bool force = false)
    {
        // Requesting the same path again does nothing unless force is true.
        if (!force && loadedPath == path) return;
        // Recorded before the async load, so a callback for an older path can tell it has been
        // superseded.
        loadedPath = path;

        uiTexture = GetComponent<UITexture>();
        uiTexture.enabled = false;
        UnloadAsset();

        IsAvailableLoadingIcon = true;

        // 指定のスプライトをロード
        AssetBundleLoader
        .Instance
        .Load<Texture2D>
        (
            path,
            texture =>
            {
                // 非同期処理終了時点ですでに削除されていたら読み込まれたアセットを開放
                if (null == this || loadedPath != path)
                {
                    // If the component was destroyed or a newer path was requested meanwhile, the
                    // loaded texture is handed back instead of shown.
                    AssetBundleLoader.Instance.Unload(texture);
                    return;
                }

                // Releases any texture still held before keeping the new one.
                UnloadAsset();
                this.texture = texture;
                IsAvailableLoadingIcon = false;
                uiTexture.mainTexture = texture;
                uiTexture.enabled = true;

            }
        );
    }

    /// <summary>
    /// True while a loading icon exists. Setting it to true creates an icon if none exists, and
    /// setting it to false destroys the current one.
    /// </summary>
    public bool IsAvailableLoadingIcon
    {
        get
        {
            return loadingIcon != null;
        }
        set
        {
            if (value && loadingIcon == null)
            {
                loadingIcon = LoadingIcon.InstantiateTo(this.gameObject, false);
            }
            else if (!value && loadingIcon != null)
            {
                loadingIcon.Destroy();
            }
        }
    }

    /// <summary>
    /// 読み込まれているアセットを開放
    /// </summary>
    private void UnloadAsset()
    {
        // Unloads only while AssetBundleLoader exists and a texture is held.
        if (AssetBundleLoader.Exist && texture != null)
        {
            AssetBundleLoader.Instance.Unload(texture);
            texture = null;
        }
    }

    private void OnDestroy()
    {
        UnloadAsset();
    }
}
