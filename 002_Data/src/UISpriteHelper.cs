/*
 * Dims a sprite by tinting it gray and restores it with white; both replace the whole color, alpha
 * included, so any earlier tint is lost.
 */
using UnityEngine;

public static class UISpriteHelper
{
    public static void ToneDown( UIBasicSprite sprite )
    {
        sprite.color = Color.gray;
    }

    public static void ToneUp( UIBasicSprite sprite )
    {
        sprite.color = Color.white;
    }
}
