/*
 * Swaps a SpriteRenderer between a normal sprite and a separate mirrored sprite, based on the sign
 * of its transform's world x scale. AddOrUpdate attaches one controller per GameObject, or reuses
 * the existing one, and resets the renderer to the normal, unflipped sprite. LateUpdate checks
 * lossyScale every frame and switches the sprite and flipX only when the mirrored state changes.
 * Remove destroys the controller, and OnDestroy clears flipX.
 */
using UnityEngine;

/// <summary>
/// Sprite反転コントローラー
/// 反転時は反転専用のSpriteに変更する
/// </summary>
public class AvatarFlipSpriteController : MonoBehaviour
{
    /// <summary>
    /// Reset to false in Initialize to match the reset renderer, so a negative scale at the first
    /// LateUpdate triggers a switch.
    /// </summary>
    private bool isFlip;      // 反転中ならtrue
    private Transform cachedTransform;
    private SpriteRenderer spriteRenderer;
    private Sprite normalSprite;
    private Sprite flippedSprite;
    /// <summary>
    /// Sprite反転コントローラーを削除する
    /// </summary>
    /// <param name="renderer"></param>
    public static void Remove(SpriteRenderer renderer)
    {
        AvatarFlipSpriteController controller = renderer.gameObject.GetComponent<AvatarFlipSpriteController>();
        if (controller != null)
        {
            Destroy(controller);
        }
    }
    /// <summary>
    /// Sprite反転コントローラーの追加、またはSpriteの更新
    /// フリップ用のSpriteがnullなら無視する
    /// </summary>
    /// <param name="renderer">変更対象のSpriteRenderer</param>
    /// <param name="normalSprite">通常時のSprite</param>
    /// <param name="flippedSprite">反転時のSprite</param>
    public static void AddOrUpdate(SpriteRenderer renderer, Sprite normalSprite, Sprite flippedSprite)
    {
        // Both sprites are required; if either is missing, any existing controller is left
        // unchanged.
        if (normalSprite == null || flippedSprite == null)
        {
            Debug.LogWarning("AvatarFlipSpriteController : sprite is null");
            return;
        }
        var controller = renderer.gameObject.GetComponent<AvatarFlipSpriteController>();
        if (controller == null)
        {
            controller = renderer.gameObject.AddComponent<AvatarFlipSpriteController>();
        }
        controller.Initialize(renderer, normalSprite, flippedSprite);
    }

    private void Initialize(SpriteRenderer renderer, Sprite normalSprite, Sprite flippedSprite)
    {
        // The transform watched is the controller's own, which is the renderer's transform when
        // added through AddOrUpdate.
        cachedTransform = transform;
        spriteRenderer = renderer;
        this.normalSprite = normalSprite;
        this.flippedSprite = flippedSprite;
        // Sprite表示
        spriteRenderer.enabled = true;
        // Sprite反転を戻しておく
        spriteRenderer.flipX = false;
        // Spriteを通常に戻す
        spriteRenderer.sprite = normalSprite;
        isFlip = false;
    }

    private void LateUpdate()
    {
        // lossyScale includes every parent's scale, so a negative x scale on any ancestor also
        // counts as mirrored.
        bool isFlipX = cachedTransform.lossyScale.x < 0;    // 鏡映しかどうか
        if (isFlipX != isFlip)
        {
            // 反転が変更された
            isFlip = isFlipX;
            SwitchSprite();
        }
    }
    /// <summary>
    /// Spriteを反転状態に合わせてスイッチする
    /// </summary>
    private void SwitchSprite()
    {
        if (isFlip)
        {
            // 反転中
            spriteRenderer.sprite = flippedSprite;
        }
        else
        {
            spriteRenderer.sprite = normalSprite;
        }
        spriteRenderer.flipX = isFlip;
    }

    private void OnDestroy()
    {
        // Sprite反転を戻しておく
        spriteRenderer.flipX = false;
    }
}
