/*
 * Tile for one locked land piece described by MstUntappedLand: Start snaps it to the grid,
 * GetUVList maps the master's cells into field coordinates, and a tap checks rank and adjacency
 * through the controller before opening TappedLandWindow. Confirming in the window unlocks the
 * land, with or without crystals, and starts the unlock animation, after which the
 * AnimationControl callback destroys the object and re-allows taps. The controller's TapOkFlg
 * blocks further taps while an unlock is playing.
 */
using Model;
using System.Collections.Generic;
using UnityEngine;
using System;

public class UntappedLandBlock : TileObject {
    [SerializeField] Animator animator;

    /** マスタデータ */
    MstUntappedLand mstUntappedLand;

    TappedLandWindow window;

    /** ポリゴンコライダー */
    PolygonCollider2D tapCollider;

    /** マスタ取得 */
    public MstUntappedLand MstUntappedLand {
        get { return mstUntappedLand; }
    }

    /// <summary>
    /// Must be called before UVs or taps are used, since both read the master.
    /// </summary>
    public void Initialize(MstUntappedLand mst) {
        mstUntappedLand = mst;
    }

    public override void Awake() {
        base.Awake();
        tapCollider = GetComponent<PolygonCollider2D>();
        // The unlock ends when the animation destroys the dead tree, which removes this object.
        GetComponent<AnimationControl>().onDestroyDeadTree = DestroyOneself;
    }

    public override void Start() {
        base.Start();

        // アンタップ済み土地の土地左下座標取得とタップエリアの作成
        transform.position = CalculateGridPosition(transform.position);

        SetOrderInLayer(OrderInLayerManager.CalculateOrderInLayer(transform.position));
    }

    public override List<GridUV> GetUVList() {
        List<GridUV> uvs = new List<GridUV>();

        // Each cell is offset by BaseGrid minus GridUV.one, the same offset
        // UntappedLandController.Initialize uses to place the block.
        foreach (GridUV uv in MstUntappedLand.UVs) {
            //インゲームの端が元の座標原点だからuvを-1してるんだけど
            //baseGridはuvを-1してあるので、uv+baseGridしたものから(-GridUV.one)
            uvs.Add(FarmRoot.UntappedLand.BaseGrid + uv - GridUV.one);
        }
        return uvs;
    }

    public override void OnTap(bool isHome){
        base.OnTap(isHome);
        // Outside home a tap only plays an error sound.
        if (!isHome) {
            SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_common_ng");
            return;
        }

        // Taps are blocked while another unlock animation runs.
        if(FarmRoot.UntappedLand.TapOkFlg == false){
            return;
        }

        // 解放条件(隣接条件を満たしているか)
        // マネージャーの方に作る感じなので
        // タップ対象を持ってきてそのタップ対象の解放条件チェック
        // 解放したらアニメーションって感じ

        int requiredRankLevel = FarmRoot.UntappedLand.ExtensionRequiredRankLevel;
        // The rank check uses the global setting, not a per-land value; below it, a message names
        // the required rank.
        if(requiredRankLevel > IngameController.Instance.User.Rank.Level) {
            string requireRankName = MstRankDecorator.RankText(MstRank.FindByRankLevel(requiredRankLevel));
            NoticeFieldMessage(Localization.Format("UntappedLandLockedMessage", requireRankName));
            return;
        }

        // Passes when the land is initial or adjoins an unlocked land.
        if (!FarmRoot.UntappedLand.IsTapped(mstUntappedLand)) {
            // ここはエラーでもなんでもない気がする基本通らないはず
            this.NoticeFieldMessage(Localization.Get("UntappedLandCantTappedMessage"));
            return;
        }

        // While this block holds a window reference, another tap does not open a second one.
        if (window == null) {
            var moveEffect = gameObject.GetComponent<MoveBlinkEffect>();
            // Any earlier blink effect is removed immediately so only one plays.
            if (moveEffect != null) {
                DestroyImmediate (moveEffect);
            }

            moveEffect = gameObject.AddComponent<MoveBlinkEffect>();
            moveEffect.Play(SingletonBehaviour<FarmRoot>.Instance.MoveEffectParameter);

            window = SingletonBehaviour<UIManager>.Instance.PresentUI<TappedLandWindow>();
            window.Initialize(MstUntappedLand);
            // Both confirm paths update the controller first and then play the unlock animation.
            window.TappedCallback = () => {
                FarmRoot.UntappedLand.Tapped(this);

                // 解放アニメーション(1秒くらい)
                TappedLandAnimation();
            };
            window.TappedWithUseCrystalCallback = (int needCrystal, Action<int, Vector3> applyMethod) => {
                FarmRoot.UntappedLand.TappedWithUseCrystal(this, needCrystal, applyMethod);

                // 解放アニメーション(1秒くらい)
                TappedLandAnimation();
            };
            window.CloseCallback = () => {
                if (moveEffect != null) {
                    Destroy (moveEffect);
                }
            };
        }
    }

    void TappedLandAnimation() {
        SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_common_fief_up");
        // Tap blocking lasts until DestroyOneself resets the flag.
        FarmRoot.UntappedLand.TapOkFlg = false;

        // The collider is turned off so the block cannot be tapped during the animation.
        tapCollider.SetEnabled(false);
        animator.enabled = true;
    }

    void DestroyOneself() {
        FarmRoot.UntappedLand.TapOkFlg = true;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Sprites listed in bgSprites go to FacilityGround, all others to Default.
    /// </summary>
    protected override void SetSortingLayer()
    {
        foreach (SpriteRenderer r in renderers)
        {
            if (bgSprites.Contains(r))
            {
                r.sortingLayerName = "FacilityGround";
            }
            else
            {
                r.sortingLayerName = "Default";
            }
        }
    }
}
