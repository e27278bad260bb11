/*
 * Loads a sprite by path into the UI2DSprite on the same object through a SpriteIconLoader. It
 * hides the sprite while loading and resizes it to the sprite's own rectangle when done. The
 * sprite reference and the loader are created on first use of Sprite or Loader, so no separate
 * setup call is needed.
 */
using UnityEngine;
using UniRx;

/// NGUIの2Dスプライト専用のスプライト画像非同期ローダー
[RequireComponent(typeof(UI2DSprite))]
public class UI2DSpriteLoader : MonoBehaviour
{
    private UI2DSprite sprite;
    private SpriteIconLoader loader;

    [SerializeField]
    public SpriteIconLoader.LoadingIconType loadingType;

    /// <summary>
    /// Builds both at once. loadingType is read at this moment, so later changes to it do not
    /// affect the loader.
    /// </summary>
    private void Initialize()
    {
        sprite = GetComponent<UI2DSprite>();

        loader = new SpriteIconLoader(sprite, loadingType);
    }

    private UI2DSprite Sprite
    {
        get
        {
            if (sprite == null)
                Initialize();

            return sprite;
        }
    }

    private SpriteIconLoader Loader
    {
        get
        {
            if (loader == null)
                Initialize();

            return loader;
        }
    }

    public UI2DSprite UISprite
    {
        get
        {
            return Sprite;
        }
    }

    public int Depth
    {
        get
        {
            return Sprite.depth;
        }

        set
        {
            Sprite.depth = value;
        }
    }

    /// <summary>
    /// ロードが終わるまではfalse
    /// </summary>
    public bool IsLoading { get; private set; }
    
    /// <summary>
    /// AssetBundleからスプライトを読み込む
    /// </summary>
    /// <param name="path"></param>
    public void Load(string path)
    {
        Sprite.enabled = false;
        // IsLoading stays true until the Done callback runs.
        this.IsLoading = true;

        Loader
        .Load(path)
        .Done(_ =>
        {
            Sprite.enabled = true;
            IsLoading = false;
            // Sizes the widget to the loaded sprite's rect, so a 64×48 rect gives a 64 by 48
            // widget.
            Sprite.SetDimensions((int)Sprite.sprite2D.rect.width, (int)Sprite.sprite2D.rect.height);
        });
    }
}
