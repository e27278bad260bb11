/*
 * Wraps the UI2DSprite on the same GameObject to load small icon images and to tone the sprite
 * down or up. The sprite and its loader are created together on first use.
 */
using UnityEngine;

[RequireComponent(typeof(UI2DSprite))]
public class SpriteIcon : MonoBehaviour
{
    private UI2DSprite sprite;
    private SpriteIconLoader loader;
 
    private void Initialize()
    {
        sprite = GetComponent<UI2DSprite>();
        loader = new SpriteIconLoader(sprite, SpriteIconLoader.LoadingIconType.Mini);
    }

    /// <summary>
    /// Either property runs Initialize when its field is null, and Initialize sets both fields, so
    /// callers need no setup step.
    /// </summary>
    private UI2DSprite Sprite
    {
        get
        {
            if (sprite == null) Initialize();
            return sprite;
        }
    }

    private SpriteIconLoader Loader
    {
        get 
        {
            if (loader == null) Initialize();
            return loader;
        }
    }

    public void Load(string imagePath)
    {
        Loader.Load(imagePath);
    }

    public void ToneDown()
    {
        UISpriteHelper.ToneDown(Sprite);
    }

    public void ToneUp()
    {
        UISpriteHelper.ToneUp(Sprite);
    }
}
