/*
 * Moves a parade formation of one boss and two lines of mobs across the field, between checkpoint
 * lines defined by FarmRoot.ParadeGuide. Initialize must run first, so that each
 * ParadeTroopsControlGenerator builds its member. The formation is then placed with
 * PutToFirstCheckPoint and driven by MoveToFirstCheckPoint and MoveToSecondCheckPoint, each a
 * coroutine that advances a Move2DUniformLinear every frame and fires callbacks as the front and
 * back points cross the lines. Each move or stop switches all members' animations and tap state
 * together, and playSound records the enter sound so OnDestroy can stop it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class ParadeTroops : FieldObject
{
    // フィールド

    /// <summary>デフォルトのSE名</summary>
    private const string defaultMoveSeName = "se_troops_enter";

    /// <summary>デフォルトの移動速度</summary>
    private const float defaultSpeed = 90f;

    /// <summary>怒り時の移動速度</summary>
    private const float speedAngry = 135f;

    /// <summary>ボスの配列番号</summary>
    [SerializeField]
    private int bossPosition;

    /// <summary>ボスの占有幅</summary>
    [SerializeField]
    private float bossSizeU;

    /// <summary>左手左列のU座標基準位置</summary>
    [SerializeField]
    private BaseUV mobsLeftBaseUV;

    /// <summary>右手右列のU座標基準位置</summary>
    [SerializeField]
    private BaseUV mobsRightBaseUV;

    /// <summary>モブの配置間隔</summary>
    [SerializeField]
    private float mobsInterval;

    /// <summary>ボス</summary>
    [SerializeField]
    private ParadeTroopsControlGenerator boss;

    /// <summary>左手の集合</summary>
    [SerializeField]
    private ParadeTroopsLine mobsLeft;

    /// <summary>右手の集合</summary>
    [SerializeField]
    private ParadeTroopsLine mobsRight;

    /// <summary>手前のオフセット</summary>
    [SerializeField]
    private float frontOffset;

    /// <summary>後ろのオフセット</summary>
    [SerializeField]
    private float backOffset;

    /// <summary>ボスのデフォルトローカル位置</summary>
    private Vector2 defaultBossLocalPosition;

    /// <summary>SEが再生中かどうか</summary>
    private bool playSound;

    /// <summary>最初のチェックポイント到着までの速度</summary>
    [SerializeField]
    private float speedToFirstPoint = defaultSpeed;

    /// <summary>２回目のチェックポイント到着までの速度</summary>
    [SerializeField]
    private float speedToSecondPoint = defaultSpeed;

    /// <summary>全メンバー</summary>
    private List<ParadeTroopsControlGenerator> Members
    {
        get
        {
            // Builds a new list on every read, with the boss first, then the left line, then the
            // right line; changing the returned list does not change the formation.
            List<ParadeTroopsControlGenerator> result = new List<ParadeTroopsControlGenerator>();

            // ボスを挿入
            result.Add(boss);

            // モブを挿入
            result.AddRange(this.Mobs);

            return result;
        }
    }

    /// <summary>モブ</summary>
    private List<ParadeTroopsControlGenerator> Mobs
    {
        get
        {
            // Also rebuilt on every read: all left-line members followed by all right-line
            // members, with the boss left out.
            List<ParadeTroopsControlGenerator> result = new List<ParadeTroopsControlGenerator>();

            // 左右を挿入
            result.AddRange(this.mobsLeft.Members);
            result.AddRange(this.mobsRight.Members);

            return result;
        }
    }

    /// <summary>ボス以外を含む先頭位置</summary>
    public Vector2 Position
    {
        get
        {
            return this.transform.position;
        }
        set
        {
            // Keeps the current z, so setting Position only moves the formation within the plane.
            Vector3 newPosition = new Vector3(value.x, value.y, this.transform.position.z);
            this.transform.position = newPosition;
        }
    }

    /// <summary>ボスのデフォルト位置（ボスが取りはずしている際も適用）</summary>
    public Vector2 DefaultBossPosition
    {
        get
        {
            // Uses the local position stored by Initialize, so it still gives the boss's slot
            // after DetachBoss has moved the boss under the parent.
            return this.transform.TransformPoint(this.defaultBossLocalPosition);
        }
    }

    /// <summary>編成箇所相対基準の手前座標</summary>
    public Vector2 FrontPoint
    {
        get
        {
            // frontOffset is measured along the tiles' AxisU and converted through this transform,
            // so the point moves with the formation.
            return this.transform.TransformPoint(this.frontOffset * FarmRoot.Territory.Tiles.AxisU);
        }
    }

    /// <summary>編成箇所相対基準の後ろ座標</summary>
    public Vector2 BackPoint
    {
        get
        {
            return this.transform.TransformPoint(this.backOffset * FarmRoot.Territory.Tiles.AxisU);
        }
    }

    /// <summary>停止命令してから停止するまでの間はTrueになる</summary>
    public bool IsMoving { get; private set; }

    /// <summary>移動目標の座標</summary>
    private Vector2 MoveTarget
    {
        get
        {
            // Subtracts backOffset along AxisU from the guide's end position; when the formation
            // origin reaches this target, the back point sits on the end position, provided the
            // transform adds no rotation or scale.
            return FarmRoot.ParadeGuide.TroopsEndPos - (Vector2)(this.backOffset * FarmRoot.Territory.Tiles.AxisU);
        }
    }

    /// <summary>範囲外のチェックポイントに到着したら</summary>
    private bool IsArrivedOutOfScreenPoint
    {
        get
        {
            // Projects the offset from the target onto AxisU; a result of zero or more means the
            // formation is at or past the target along that axis. Example: AxisU (1,0), Position x
            // 10 and target x 12 give −2, so false.
            Vector2 direction = this.Position - this.MoveTarget;
            float product = Vector2.Dot(direction, FarmRoot.Territory.Tiles.AxisU);
            return product >= 0;
        }
    }

    /// <summary>コンポーネントを生成するために使います。前提条件としてAvatarManagerハンドラーが利用できるタイミングで呼んで下さい</summary>
    /// <param name="noBoss">ボスを除外するかどうか</param>
    public void Initialize(bool noBoss = false)
    {
        // Stays null when noBoss is true, so no mob gets a tap forwarder.
        ParadeAvatarControl bossControl = null;

        if (noBoss == false)
        {
            // ボスを生成
            this.boss.Generate();
            bossControl = this.boss.GetControl();
        }

        // モブを生成
        foreach (ParadeTroopsControlGenerator generator in this.Mobs)
        {
            generator.Generate();

            if (bossControl != null)
            {
                // Taps on a mob are passed on to the boss with the same isHome flag; DetachBoss
                // clears these forwarders.
                generator.GetControl().extraTapTrigger = (isHome, control) =>
                {
                    bossControl.OnTap(isHome);
                };
            }
        }

        // Read even when noBoss skipped generation; DefaultBossPosition depends on this value.
        this.defaultBossLocalPosition = this.boss.transform.localPosition;
        this.IsMoving = false;
    }

    /// <summary>OnDestroyイベント</summary>
    private void OnDestroy()
    {
        // SE再生中かどうか
        if (this.playSound == true)
        {
            // SEを停止
            this.StopEnterSound();
        }
    }

    /// <summary>ボスを取りはずす</summary>
    public void DetachBoss()
    {
        // Detach clears the generator's control, so GetBossControl returns null afterwards.
        ParadeAvatarControl detachedBoss = this.boss.Detach();
        // Moving the boss under the formation's parent is exactly what IsDetached tests, so the
        // stop and move animation methods skip the boss from then on.
        detachedBoss.transform.parent = this.transform.parent;

        foreach (ParadeTroopsControlGenerator generator in this.Mobs)
        {
            // Mobs with no generated control are skipped.
            if (generator.GetControl() == null) continue;
            generator.GetControl().extraTapTrigger = null;
        }
    }

    /// <summary>ボスが取りはずされているか</summary>
    private bool IsDetached(ParadeAvatarControl control)
    {
        // True when the control shares this formation's parent instead of being nested under it.
        return control.transform.parent == this.transform.parent;
    }

    /// <summary>最初のチェックポイントの取得開始地点に置く</summary>
    public void PutToFirstCheckPoint()
    {
        // 置く
        this.Position = FarmRoot.ParadeGuide.RestorePoint - (Vector2)(this.frontOffset * FarmRoot.Territory.Tiles.AxisU);

        // 停止時のアニメーションを流す
        this.PlayStopAnimations();
    }

    /// <summary>最初のチェックポイントに向けて移動開始する</summary>
    /// <param name="onArrived">取得開始地点を過ぎたら呼ばれる</param>
    public void MoveToFirstCheckPoint(Action onArrived)
    {
        // The coroutine runs on this MonoBehaviour, so it stops if the GameObject is deactivated
        // or destroyed.
        this.StartCoroutine(this.MoveToFirstCheckPointRoutine(onArrived));
    }

    /// <summary>最初のチェックポイントに向けて移動開始する</summary>
    /// <param name="onArrived">取得開始地点を過ぎたら呼ばれる</param>
    /// <returns>コルーチン</returns>
    private IEnumerator MoveToFirstCheckPointRoutine(Action onArrived)
    {
        // 直線動作を作る
        Move2DUniformLinear move2D = new Move2DUniformLinear(base.transform, this.speedToFirstPoint, Move2DBase.Mode.World);
        // Aims at the same far target as the second move, but the loop below stops as soon as
        // FrontPoint crosses the first check line, whether or not the target has been reached.
        move2D.SetTarget(this.MoveTarget);

        // 移動時のアニメーションを流す
        this.PlayMoveIdleAnimations(Mathf.Min(this.speedToFirstPoint / defaultSpeed, 1f));

        // SEを流す
        this.PlayEnterSound();

        // IsMoving stays true from here until the stop below, so callers can poll it during the
        // first move.
        this.IsMoving = true;

        // Checked before the first Update, so if the front point is already past the line, the
        // formation stops at once without moving.
        while (this.IsArrivedFirstCheckPoint(this.FrontPoint) == false)
        {
            // アップデートする
            move2D.Update();
            yield return null;
        }

        // 停止時のアニメーションを流す
        this.PlayStopAnimations();

        // SEを停止
        this.StopEnterSound();

        // Set false before the callback, so onArrived sees the formation as stopped and can start
        // the second move.
        this.IsMoving = false;

        // コールバックがあれば呼ぶ
        if (onArrived != null)
        {
            onArrived();
        }
    }

    /// <summary>２回目のチェックポイントに向けて移動を開始する</summary>
    /// <param name="onPassedFrontPoint">チェックポイントを手前が過ぎたら呼ばれる</param>
    /// <param name="onPassedBackPoint">チェックポイントを後ろが過ぎたら呼ばれる</param>
    /// <param name="onOutOfScreen">画面外まで移動したら</param>
    /// <param name="cheering">機嫌がいいかどうか</param>
    public void MoveToSecondCheckPoint(Action onPassedFrontPoint, Action onPassedBackPoint, Action onOutOfScreen, bool cheering)
    {
        this.StartCoroutine(this.MoveToSecondCheckPointRoutine(onPassedFrontPoint, onPassedBackPoint, onOutOfScreen, cheering));
    }

    /// <summary>２回目のチェックポイントに向けて移動を開始する</summary>
    /// <param name="onPassedFrontPoint">チェックポイントを手前が過ぎたら呼ばれる</param>
    /// <param name="onPassedBackPoint">チェックポイントを後ろが過ぎたら呼ばれる</param>
    /// <param name="onOutOfScreen">画面外まで移動したら</param>
    /// <param name="cheering">機嫌がいいかどうか</param>
    /// <returns>コルーチン</returns>
    private IEnumerator MoveToSecondCheckPointRoutine(Action onPassedFrontPoint, Action onPassedBackPoint, Action onOutOfScreen, bool cheering)
    {
        // 移動速度の決定
        float speed;
        // The animation rate is speed / 90, capped at 1: a speedToSecondPoint of 45 plays at 0.5,
        // and the angry speed of 135 plays at 1.
        if (cheering == true)
        {
            // ノーマル
            speed = this.speedToSecondPoint;

            // 移動時のアニメーションを流す
            this.PlayMoveHappyAnimations(Mathf.Min(speed / defaultSpeed, 1f));
        }
        else
        {
            // 怒り
            speed = speedAngry;

            // 移動時のアニメーションを流す
            this.PlayMoveIdleAnimations(Mathf.Min(speed / defaultSpeed, 1f));
        }

        // 直線動作を作る
        Move2DUniformLinear move2D = new Move2DUniformLinear(base.transform, speed, Move2DBase.Mode.World);
        move2D.SetTarget(this.MoveTarget);

        // 手前、後ろが通過確認できたか
        bool isFrontCalled = false;
        bool isBackCalled = false;

        this.IsMoving = true;

        // Unlike the first move, this loop runs until Move2DUniformLinear reports that the target
        // has been reached.
        while (move2D.IsArrivedTarget == false)
        {
            // アップデートする
            move2D.Update();

            // Each flag makes its callback fire at most once, on the first frame its point is past
            // the second check line.
            if (isFrontCalled == false)
            {
                // 手前がチェックポイントを超えたかどうか
                if (this.IsArrivedSecondCheckPoint(this.FrontPoint) == true)
                {
                    // 手前通過を確認済み
                    isFrontCalled = true;

                    // コールバックがあれば
                    if (onPassedFrontPoint != null)
                    {
                        onPassedFrontPoint();
                    }
                }
            }

            if (isBackCalled == false)
            {
                // 後ろがチェックポイントを超えたかどうか
                if (this.IsArrivedSecondCheckPoint(this.BackPoint) == true)
                {
                    // 後ろ通過を確認済み
                    isBackCalled = true;

                    // コールバックがあれば
                    if (onPassedBackPoint != null)
                    {
                        onPassedBackPoint();
                    }
                }
            }

            yield return null;
        }

        // 停止時のアニメーションを流す
        this.PlayStopAnimations();

        // コールバックがあれば
        if (onOutOfScreen != null)
        {
            onOutOfScreen();
        }
    }

    /// <summary>最初の取得開始位置到着判定</summary>
    /// <param name="point">１点の座標</param>
    private bool IsArrivedFirstCheckPoint(Vector2 point)
    {
        Vector2 checkStart = FarmRoot.ParadeGuide.FirstCheckStart;
        Vector3 desiredPosition = (Vector3)(point - checkStart);
        Vector3 checkRangeAxis = (Vector3)(FarmRoot.ParadeGuide.FirstCheckEnd - checkStart);
        // The z of the cross product of (point − start) and (end − start) is the 2D cross value;
        // zero or below means the point is on the line or on the passed side. Example: start
        // (0,0), end (0,1) and point (1,0) give 1, not yet passed; point (−1,0) gives −1, passed.
        if (Vector3.Cross(desiredPosition, checkRangeAxis).z <= 0f)
        {
            // 過ぎた
            return true;
        }
        return false;
    }

    /// <summary>２回目の起動開始位置到着判定</summary>
    /// <param name="point">１点の座標</param>
    private bool IsArrivedSecondCheckPoint(Vector2 point)
    {
        Vector2 checkStart = FarmRoot.ParadeGuide.SecondCheckStart;
        Vector3 desiredPosition = (Vector3)(point - checkStart);
        Vector3 checkRangeAxis = (Vector3)(FarmRoot.ParadeGuide.SecondCheckEnd - checkStart);
        // Same test as the first check line, but against SecondCheckStart and SecondCheckEnd.
        if (Vector3.Cross(desiredPosition, checkRangeAxis).z <= 0f)
        {
            // 過ぎた
            return true;
        }
        return false;
    }

    /// <summary>ボスのアニメーションを変更する</summary>
    /// <param name="request">アニメーションリクエスト</param>
    public void ChangeBossAnimation(AnimationRequest request)
    {
        // The control is null after DetachBoss, or when Initialize ran with noBoss, and then the
        // request is dropped.
        ParadeAvatarControl bossControl = this.GetBossControl();
        if (bossControl != null)
        {
            bossControl.ChangeAnimation(request);
        }
    }

    /// <summary>停止時のアニメーションを流す</summary>
    private void PlayStopAnimations()
    {
        this.PlayStopAnimation(this.boss, AnimationRequest.Parade.Idle());

        ParadeAvatarControl bossControl = this.boss.GetControl();
        if (bossControl != null)
        {
            // Only the boss gets AttachRandomIdleChange, and only while its control exists.
            bossControl.AttachRandomIdleChange();
        }

        foreach (ParadeTroopsControlGenerator generator in this.Mobs)
        {
            // Each mob gets its own Random.Range(0, 1f) value, inclusive at both ends, instead of
            // sharing one.
            this.PlayStopAnimation(generator, AnimationRequest.Parade.Idle(0, UnityEngine.Random.Range(0, 1f)));
        }
    }

    /// <summary>停止時のアニメーションを流す</summary>
    /// <param name="generator">どのメンバーか</param>
    /// <param name="request">アニメーションリクエスト</param>
    private void PlayStopAnimation(ParadeTroopsControlGenerator generator, AnimationRequest request)
    {
        ParadeCar car = generator.GetCar();
        // A member with a car animates the car instead of its rider, and makes the car tappable
        // again while stopped.
        if (car != null)
        {
            // 車両のアニメーション
            car.PlayAnimationStop();
            car.ValidateTap();
        }
        else
        {
            ParadeAvatarControl control = generator.GetControl();
            // Detached controls are skipped, as is a member whose control is null.
            if (control != null && this.IsDetached(control) == false)
            {
                // キャラクターのアニメーション
                control.ChangeAnimation(request);
                control.ValidateTap();
            }
        }
    }

    /// <summary>移動時のアニメーションを流す</summary>
    /// <param name="animSpeed">動作率</param>
    private void PlayMoveIdleAnimations(float animSpeed)
    {
        this.PlayMoveAnimation(this.boss, AnimationRequest.Parade.MoveIdle(), animSpeed);

        foreach (ParadeTroopsControlGenerator generator in this.Mobs)
        {
            this.PlayMoveAnimation(generator, AnimationRequest.Parade.MoveIdle(0, UnityEngine.Random.Range(0, 1f)), animSpeed);
        }
    }

    /// <summary>移動時のアニメーションを流す</summary>
    /// <param name="animSpeed">動作率</param>
    private void PlayMoveHappyAnimations(float animSpeed)
    {
        this.PlayMoveAnimation(this.boss, AnimationRequest.Parade.MoveHappy(), animSpeed);

        foreach (ParadeTroopsControlGenerator generator in this.Mobs)
        {
            this.PlayMoveAnimation(generator, AnimationRequest.Parade.MoveHappy(0, UnityEngine.Random.Range(0, 1f)), animSpeed);
        }
    }

    /// <summary>移動時のアニメーションを流す</summary>
    /// <param name="generator">どのメンバーか</param>
    /// <param name="request">アニメーションリクエスト</param>
    /// <param name="animSpeed">動作率</param>
    private void PlayMoveAnimation(ParadeTroopsControlGenerator generator, AnimationRequest request, float animSpeed)
    {
        ParadeCar car = generator.GetCar();
        if (car != null)
        {
            // 車両のアニメーション
            car.PlayAnimationMove();
            // While moving, cars and characters stop accepting taps; the stop animations turn taps
            // back on.
            car.InvalidateTap();
        }
        else
        {
            ParadeAvatarControl control = generator.GetControl();
            if (control != null && this.IsDetached(control) == false)
            {
                // キャラクターのアニメーション
                control.ChangeAnimation(request, animSpeed);
                control.InvalidateTap();
            }
        }
    }

    /// <summary>移動開始時のSEを流す</summary>
    private void PlayEnterSound()
    {
        // SEを再生中にする
        this.playSound = true;

        // playSound is set before the source is chosen, so OnDestroy stops the sound whichever
        // source plays it.
        ParadeCar bossCar = this.GetBossCar();
        if (bossCar != null)
        {
            // 車両からSEを流してもらう
            bossCar.PlayMoveSe();
        }
        else
        {
            // 自身からSEを流す
            SingletonBehaviour<SoundManager>.Instance.PlaySoundLoop(ParadeTroops.defaultMoveSeName);
        }
    }

    /// <summary>移動開始時のSEを止める</summary>
    private void StopEnterSound()
    {
        // SEを停止中にする
        this.playSound = false;

        // Picks the source with the same boss-car test as PlayEnterSound.
        ParadeCar bossCar = this.GetBossCar();
        if (bossCar != null)
        {
            // 車両からSEを止めてもらう
            bossCar.StopMoveSe();
        }
        else
        {
            // 自身からSEを止める
            SingletonBehaviour<SoundManager>.Instance.Stop(true);
        }
    }

    /// <summary>ボスのコントロールを返す</summary>
    /// <returns>パレードアバターのコントロール</returns>
    public ParadeAvatarControl GetBossControl()
    {
        return this.boss.GetControl();
    }

    /// <summary>ボスのコントロールを返す</summary>
    /// <typeparam name="T">型</typeparam>
    /// <returns>パレードアバターのコントロール</returns>
    public T GetBossControl<T>() where T : ParadeAvatarControl
    {
        // Goes through the generator's as-cast, so it returns null when the control is not a T.
        return this.boss.GetControl<T>();
    }

    /// <summary>ボスの車両を取得</summary>
    /// <returns>ボスの車両</returns>
    public ParadeCar GetBossCar()
    {
        return this.boss.GetCar();
    }

    // クラスを列挙

    /// <summary>基準位置</summary>
    [Serializable]
    public struct BaseUV
    {
        /// <summary>U座標基準位置</summary>
        public float u;

        /// <summary>V座標基準位置</summary>
        public float v;
    }
}
