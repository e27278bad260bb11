/*
 * Creates one parade member. It builds a dummy avatar model from the serialized type, asks
 * AvatarManager.ParadeAvatars for a control, and turns it to face right. The control is then
 * either reparented or seated in a car instantiated from carPrefab. The control is held here until
 * Detach hands it out, and OnDestroy destroys it through the same manager only while it is still
 * held.
 */
using System;
using UnityEngine;

// ParadeAvatarControlまたはキャラクターに車輪つけたやつを生成

public class ParadeTroopsControlGenerator : MonoBehaviour
{
    // クラスを列挙

    /// <summary>キャラクター種類</summary>
    public enum Type
    {
        /// <summary>
        /// Unity serializes enum fields by their underlying integer, so adding members anywhere but
        /// the end would change the types already saved in scenes and prefabs.
        /// </summary>
        Knight,
        Minister,
        Princess,
        Prince,
        Queen,
        King,

        KnightFollower,
        MinisterFollower,
        PrincessFollower,
        PrinceFollower,
        QueenFollower,
        KingFollower,

        Prince2,
        Prince2Follower,
    }

    // フィールド

    /// <summary>キャラクター種類</summary>
    [SerializeField]
    private Type type;

    /// <summary>車輪プレハブ</summary>
    [SerializeField]
    private Prefab carPrefab;

    /// <summary>使用番号</summary>
    [SerializeField]
    private int useNumber = 1;

    /// <summary>自由に操作可能なコントロール</summary>
    private ParadeAvatarControl control;

    /// <summary>車両があるとき</summary>
    private ParadeCar car;

    /// <summary>自由に使えるコントロールを返す</summary>
    /// <returns>コントロール</returns>
    public ParadeAvatarControl GetControl()
    {
        return this.control;
    }

    /// <summary>自由に使えるコントロールを返す</summary>
    /// <typeparam name="T">型</typeparam>
    /// <returns>コントロール</returns>
    public T GetControl<T>() where T : ParadeAvatarControl
    {
        // The as-cast returns null when the control is a different ParadeAvatarControl subtype or
        // when none exists.
        return this.control as T;
    }

    /// <summary>車両が存在する場合、返す</summary>
    /// <returns>車両、または存在しないときはnull</returns>
    public ParadeCar GetCar()
    {
        return this.car;
    }

    /// <summary>生成する</summary>
    public void Generate()
    {
        // モデルを生成
        DummyAvatarModel model = this.GenerateDummyModel();

        // キャラクターコントロールをコントロール以下に生成
        this.control = AvatarManager.ParadeAvatars.GenerateControl(model, Vector3.zero);
        this.control.SetDirection(true, true);              // 横、右を見る

        // With no game object in the prefab, the control is attached through Util.Reparent and no
        // car is made, so GetCar stays null. Otherwise the car is created under this transform,
        // and Initialize seats the control in it.
        if (this.carPrefab.gameObject == null)
        {
            Util.Reparent(this.gameObject, this.control.gameObject);
        }
        else
        {
            // 車輪プレハブを生成
            this.car = this.carPrefab.InstantiateTo<ParadeCar>(this.transform);

            // キャラクターを搭乗させる
            this.car.Initialize(this.control);
        }
    }

    /// <summary>モデルを生成する</summary>
    /// <returns>生成されたモデル</returns>
    private DummyAvatarModel GenerateDummyModel()
    {
        switch (type)
        {
            case Type.Knight: return DummyAvatarModelFactory.Knight();
            case Type.Minister: return DummyAvatarModelFactory.Minister();
            case Type.Princess: return DummyAvatarModelFactory.Princess();
            case Type.Prince: return DummyAvatarModelFactory.Prince();
            case Type.Prince2: return DummyAvatarModelFactory.Prince2();
            case Type.Queen: return DummyAvatarModelFactory.Queen();
            case Type.King: return DummyAvatarModelFactory.King();

            // Only follower types pass useNumber (default 1) to the factory.
            case Type.KnightFollower: return DummyAvatarModelFactory.KnightFollower(this.useNumber);
            case Type.MinisterFollower: return DummyAvatarModelFactory.MinisterFollower(this.useNumber);
            case Type.PrincessFollower: return DummyAvatarModelFactory.PrincessFollower(this.useNumber);
            case Type.PrinceFollower: return DummyAvatarModelFactory.PrinceFollower(this.useNumber);
            case Type.Prince2Follower: return DummyAvatarModelFactory.Prince2Follower(this.useNumber);
            case Type.QueenFollower: return DummyAvatarModelFactory.QueenFollower(this.useNumber);
            case Type.KingFollower: return DummyAvatarModelFactory.KingFollower(this.useNumber);
        }

        // Reached only for a Type value with no case, such as a saved integer that matches no
        // member.
        throw new Exception("ParadeTroops: パレードキャラ用のAvatarModelがありません");
    }

    /// <summary>コントロールを生成する</summary>
    /// <param name="model">AvatarModel</param>
    private void GenerateControl(DummyAvatarModel model)
    {
        // キャラクターコントロールをコントロール以下に生成
        this.control = AvatarManager.ParadeAvatars.GenerateControl(model, Vector3.zero);
        // Repeats the control and car steps of Generate for a model given by the caller.
        this.control.SetDirection(true, true);              // 横、右を見る

        if (this.carPrefab.gameObject == null)
        {
            Util.Reparent(this.gameObject, this.control.gameObject);
        }
        else
        {
            // 車輪プレハブを生成
            this.car = this.carPrefab.InstantiateTo<ParadeCar>(this.transform);

            // キャラクターを搭乗させる
            this.car.Initialize(this.control);
        }
    }

    /// <summary>取りはずす</summary>
    /// <returns>取りはずされたあと</returns>
    public ParadeAvatarControl Detach()
    {
        ParadeAvatarControl result = this.control;
        // Clearing the field hands over ownership: GetControl returns null afterwards, and
        // OnDestroy will not destroy the detached control.
        this.control = null;
        return result;
    }

    /// <summary>OnDestroyイベント</summary>
    private void OnDestroy()
    {
        // Destruction is skipped when the AvatarManager singleton or its ParadeAvatars is not
        // available.
        if (this.control != null && SingletonBehaviour<AvatarManager>.Exist == true && AvatarManager.ParadeAvatars != null)
        {
            // コントロールを破棄
            AvatarManager.ParadeAvatars.DestroyControl(this.control);
            this.control = null;
        }
    }
}
