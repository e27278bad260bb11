/*
 * Sets up a layered avatar. Initialize stores the atlas and picks a body shape and scale from the
 * age; SetAvatarSprites then gives each named part renderer its normal and flipped sprites and
 * each shadow renderer the shadow sprite. Front and back are child objects switched by
 * ChangeAnimationSprite, and both get the age scale. SetVisible and SetColor apply to every part,
 * but once sprites are set they skip renderers left without a sprite. ResetTransform copies local
 * transforms by child name from another instance and then reapplies the age scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarPartsRenderer : MonoBehaviour
{
    public enum BodyShape
    {
        Adult,
        Child,
        Baby,
    }
    /// <summary>
    /// Scale used for ages below 3.
    /// </summary>
    private const float BabyDefaultScale = 0.5f;
    /// <summary>
    /// Child scale at age 3, growing by ChildAddScale per year: 0.64 + 0.03 × 11 = 0.97 at age 14,
    /// just below the adult scale of 1.
    /// </summary>
    private const float ChildDefaultScale = 0.64f;
    private const float ChildAddScale = 0.03f;
    /// <summary>
    /// Written only by SetAge; GetPartsSprite reads it to hide beards.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private BodyShape bodyShape;
    [SerializeField]
    private Sprite shadow;
    [SerializeField]
    private PartsObject[] partsObjects;
    [SerializeField]
    private PartsObject[] shadowObjects;
    [SerializeField]
    private PartsObject[] optionalObjects;
    [SerializeField]
    private GameObject front;
    [SerializeField]
    private GameObject back;
    
    private AvatarAtlas atlas;
    /// <summary>
    /// True once SetAvatarSprites has run. From then on, SetVisible and SetColor skip renderers
    /// whose sprite is null, such as hidden hair or beards.
    /// </summary>
    private bool isSet = false;

    [Serializable]
    private class PartsObject
    {
        public string name;
        public SpriteRenderer renderer;

        public PartsObject(string n, SpriteRenderer r)
        {
            name = n;
            renderer = r;
        }
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="avatar">外見情報</param>
    /// <param name="atlas">Spriteのパック</param>
    /// <param name="forceAdult"> 強制的に大人にするかどうか </param>
    public void Initialize(AvatarModel avatar, AvatarAtlas atlas, bool forceAdult = false)
    {
        this.atlas = atlas;
        // Cleared so that visibility and color apply to every renderer until sprites are set
        // again.
        isSet = false;
        // アバターが無い場合もあるので、その場合はこのまま終了する
        if (avatar != null)
        {
            // 15 is the adult threshold in SetAge. Without an avatar, the shape and scale keep
            // their previous values.
            var age = forceAdult ? 15 : avatar.Age;
            SetAge(age);
        }
    }

    /// <summary>
    /// 通常と反転スプライト設定
    /// </summary>
    /// <param name="renderer"></param>
    /// <param name="normal"></param>
    /// <param name="flipped"></param>
    private void SetSprite(SpriteRenderer renderer, Sprite normal, Sprite flipped)
    {
        // With both sprites, the flip controller handles the renderer. With only a normal sprite,
        // any controller is removed and the renderer shows that sprite. With no normal sprite, the
        // renderer is emptied and disabled.
        if (normal != null && flipped != null)
        {
            AvatarFlipSpriteController.AddOrUpdate(renderer, normal, flipped);
        }
        else
        {
            if (flipped == null)
            {
                AvatarFlipSpriteController.Remove(renderer);
            }
            renderer.sprite = normal;
            renderer.enabled = normal != null;
        }
    }

    /// <summary>
    /// スプライト名から、Spriteを取得
    /// フードがあるなら前後髪を非表示に設定
    /// 大人以外にはひげを非表示に設定
    /// </summary>
    /// <param name="spname">スプライト名</param>
    /// <param name="flip">反転中かどうか</param>
    /// <returns></returns>
    private Sprite GetPartsSprite(string spname, bool flip)
    {
        // Returns null for both the normal and the flip lookup, so SetSprite disables hair hidden
        // under a hood.
        if (spname == AvatarPartsKeyName.frontHairF || spname == AvatarPartsKeyName.frontHairB ||
            spname == AvatarPartsKeyName.backHairF || spname == AvatarPartsKeyName.backHairB)
        {
            if (atlas.HasHood)
            {
                return null;    //　頭頂部にフードがかぶるなら前後髪を非表示
            }
        }
        if (spname == AvatarPartsKeyName.beardF || spname == AvatarPartsKeyName.beardB)
        {
            if (bodyShape != BodyShape.Adult)
            {
                return null;    //　大人でないならひげを非表示
            }
        }

        // If the _flip key is missing, SetSprite falls back to the normal sprite and removes any
        // controller.
        if (flip)
        {
            // 反転用はSprite名の後に _flipをつける
            return atlas.SpriteFromKey(spname + AvatarPartsKeyName.flip);
        }

        return atlas.SpriteFromKey(spname);
    }

    /// <summary>
    /// Sprite置き換え
    /// </summary>
    public void SetAvatarSprites()
    {
        // Without an atlas or its sprites nothing changes, and isSet stays false.
        if (atlas == null)
        {
            return;
        }

        if (atlas.Sprites == null)
        {
            return;
        }

        foreach (PartsObject part in partsObjects)
        {
            if (part == null)
            {
                continue;
            }

            if (part.renderer == null)
            {
                continue;
            }
            if (String.IsNullOrEmpty(part.name))
            {
                continue;
            }

            // Each part looks up its normal key and its _flip key separately.
            SetSprite(part.renderer, GetPartsSprite(part.name, false), GetPartsSprite(part.name, true));
        }

        foreach (PartsObject part in shadowObjects)
        {
            if (part == null)
            {
                continue;
            }

            if (part.renderer == null)
            {
                continue;
            }

            // Shadows never flip; passing null removes any flip controller left on them.
            SetSprite(part.renderer, shadow, null);
        }
        isSet = true;
    }

    /// <summary>
    /// アニメーション用の呼び出し
    /// </summary>
    /// <param name="isFront">表側ならtrue</param>
    public void ChangeAnimationSprite(bool isFront)
    {
        if (isFront)
        {
            SetFront();
        }
        else
        {
            SetBack();
        }
    }
    /// <summary>
    /// 表側を表示
    /// </summary>
    private void SetFront()
    {
        front.SetActive(true);
        back.SetActive(false);
    }
    /// <summary>
    /// 裏側を表示
    /// </summary>
    private void SetBack()
    {
        front.SetActive(false);
        back.SetActive(true);
    }

    /// <summary>
    /// Avatarのパーツの表示切り替え
    /// </summary>
    /// <param name="visible">表示するならtrue</param>
    public void SetVisible(bool visible)
    {
        foreach (PartsObject part in partsObjects)
        {
            if (part == null)
            {
                continue;
            }

            if (part.renderer == null)
            {
                continue;
            }

            if (isSet && part.renderer.sprite == null)
            {
                continue;
            }

            part.renderer.enabled = visible;
        }

        foreach (PartsObject part in shadowObjects)
        {
            if (part == null)
            {
                continue;
            }

            if (part.renderer == null)
            {
                continue;
            }

            if (isSet && part.renderer.sprite == null)
            {
                continue;
            }

            part.renderer.enabled = visible;
        }

        // Optional objects are switched regardless of isSet or their sprite.
        foreach (PartsObject part in optionalObjects)
        {
            if (part == null)
            {
                continue;
            }

            if (part.renderer == null)
            {
                continue;
            }

            part.renderer.enabled = visible;
        }
    }

    /// <summary>
    /// 色を指定
    /// </summary>
    /// <param name="color"></param>
    public void SetColor(Color color)
    {
        foreach (PartsObject part in partsObjects)
        {
            if (isSet && part.renderer.sprite == null)
            {
                continue;
            }

            part.renderer.color = color;
        }

        foreach (PartsObject part in shadowObjects)
        {
            if (isSet && part.renderer.sprite == null)
            {
                continue;
            }

            part.renderer.color = color;
        }

        foreach (PartsObject part in optionalObjects)
        {
            part.renderer.color = color;
        }
    }
    /// <summary>
    /// 年齢から体型を変更
    /// </summary>
    /// <param name="age">年齢</param>
    private void SetAge(int age)
    {
        // 15 and over is Adult, 3 to 14 is Child, and below 3 is Baby.
        if (age >= 15)
        {
            bodyShape = BodyShape.Adult;
        }
        else if (age >= 3)
        {
            bodyShape = BodyShape.Child;
        }
        else
        {
            bodyShape = BodyShape.Baby;
        }

        // サイズ変化調整
        Vector3 scale = Vector3.one;
        if (bodyShape == BodyShape.Baby)
        {
            // 幼児調整
            scale = new Vector3(BabyDefaultScale, BabyDefaultScale, 1);
        }
        else if (bodyShape == BodyShape.Child)
        {
            // 子供は3で0.64倍、そこから15になるまでに均等に増加して1にする
            float s = ChildDefaultScale + ChildAddScale * (age - 3);
            // Example: age 8 gives 0.64 + 0.03 × 5 = 0.79; the clamp keeps the result between 0.64
            // and 1.
            s = Mathf.Clamp(s, ChildDefaultScale, 1f);
            scale = new Vector3(s, s, 1);
        }

        // Only front and back are scaled; this object's own transform is left unchanged.
        front.transform.localScale = scale;
        back.transform.localScale = scale;
    }

    public void ResetTransform(int age, AvatarPartsRenderer resetResource)
    {
        // SetAge runs after the copy, so its scale on front and back replaces any copied scale.
        CopyChildWithScanHierarchy(transform, resetResource.transform);
        SetAge(age);
    }

    /// <summary>
    /// Matches children by name, one level at a time. A child with no same-named counterpart is
    /// skipped along with its subtree, and with duplicate names the first match is used.
    /// </summary>
    private void CopyChildWithScanHierarchy(Transform to, Transform from)
    {
        var toList = GetNearChildren(to);
        var fromList = GetNearChildren(from);
        foreach (var fc in fromList)
        {
            var sameTo = toList.Find((c) => c.gameObject.name == fc.gameObject.name);
            if(sameTo == null)
            {
                continue;
            }
            CopyTransform(sameTo, fc);
            CopyChildWithScanHierarchy(sameTo, fc);
        }
    } 

    /// <summary>
    /// Collects only direct children, in sibling order.
    /// </summary>
    private List<Transform> GetNearChildren(Transform parent)
    {
        var children = new List<Transform>();

        for (var i=0; i<parent.childCount; i++)
        {
            children.Add(parent.GetChild(i));
        }

        return children;
    }

    private void CopyTransform(Transform to, Transform from)
    {
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        to.localScale = from.localScale;
    }
}
