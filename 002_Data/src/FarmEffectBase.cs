/*
 * Finds the sprite renderers under this object, inactive ones included, that should be tinted, and
 * tints them while keeping each one's alpha. Subclasses collect the list once, then call SetColor
 * on its entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 畑エフェクトベース
/// </summary>
public class FarmEffectBase : MonoBehaviour
{
    /// <summary>
    /// 色を変えるべきスプライト一覧を検索
    /// </summary>
    protected List<SpriteRenderer> CollectColorSprites()
    {
        var spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        return spriteRenderers.Where(s => !IsIgnoreColor(s)).ToList();
    }

    /// <summary>
    /// A renderer is skipped when its object is named exactly "None" or its name starts with
    /// "None_".
    /// </summary>
    protected bool IsIgnoreColor(SpriteRenderer renderer)
    {
        var rendererObject = renderer.gameObject;

        // Noneの名前ならばスルー
        if (rendererObject.name == "None") { return true; }

        // Noneで始まる名前ならばスルー
        if (rendererObject.name.StartsWith("None_")) { return true; }

        return false;
    }

    protected void SetColor(SpriteRenderer renderer, float r, float g, float b)
    {
        if (renderer == null) { return; }

        // Alpha is read back from the current color, so a fade set elsewhere survives a tint.
        renderer.color = new Color(r, g, b, renderer.color.a);
    }
}
