/*
 * Builds two tables in Awake that map DummyType to a prefab made from the same basePrefab: one for
 * field avatars and one for NGUI avatars. GenerateControl creates field controls, adds them to
 * controllers and hands them to FarmRoot.Instance.Put. The Find, Destroy, Suspend and Resume
 * methods work on that list alone. GenerateNGUIControl parents its control under a caller-given
 * object and does not track it. The tables are filled only in Awake, so a generate call that runs
 * before Awake finds no entry, logs an error and gets a null prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParadeAvatarControlManager : ControlManagerBase
{
    [SerializeField]
    Prefab basePrefab;

    /// <summary>
    /// fieldPrefabs holds the seven main types and their seven follower types, while nguiPrefabs
    /// holds only the seven main types, so a follower passed to GenerateNGUIControl gets a null
    /// prefab.
    /// </summary>
    Dictionary<DummyType, Prefab> fieldPrefabs = new Dictionary<DummyType, Prefab>();
    Dictionary<DummyType, Prefab> nguiPrefabs = new Dictionary<DummyType, Prefab>();

    /// <summary>
    /// Only controls made by GenerateControl are added here, and DestroyControl removes them again.
    /// </summary>
    List<ParadeAvatarControl> controllers = new List<ParadeAvatarControl>();

    void Awake()
    {
        // Knight alone uses ParadeKnightSettings and the GeneratePrefab overload without a second
        // name argument; every other entry passes one.
        fieldPrefabs.Add(DummyType.Knight, GeneratePrefab<ParadeKnightSettings>("FieldKnight", basePrefab));
        fieldPrefabs.Add(DummyType.Minister, GeneratePrefab<ParadeAvatarSettings>("FieldMinister", "Minister", basePrefab));
        fieldPrefabs.Add(DummyType.Princess, GeneratePrefab<ParadeAvatarSettings>("FieldPrincess", "Princess", basePrefab));
        fieldPrefabs.Add(DummyType.Prince, GeneratePrefab<ParadeAvatarSettings>("FieldPrince", "Prince", basePrefab));
        // Prince2 reuses the "FieldPrince" name and differs only in its second argument; the NGUI
        // table does the same for Prince2.
        fieldPrefabs.Add(DummyType.Prince2, GeneratePrefab<ParadeAvatarSettings>("FieldPrince", "Prince2", basePrefab));
        fieldPrefabs.Add(DummyType.Queen, GeneratePrefab<ParadeAvatarSettings>("FieldQueen", "Queen", basePrefab));
        fieldPrefabs.Add(DummyType.King, GeneratePrefab<ParadeAvatarSettings>("FieldKing", "King", basePrefab));
        fieldPrefabs.Add(DummyType.KnightFollower, GeneratePrefab<ParadeAvatarSettings>("FieldKnightFollower", "KnightFollower", basePrefab));
        fieldPrefabs.Add(DummyType.MinisterFollower, GeneratePrefab<ParadeAvatarSettings>("FieldMinisterFollower", "MinisterFollower", basePrefab));
        fieldPrefabs.Add(DummyType.PrincessFollower, GeneratePrefab<ParadeAvatarSettings>("FieldPrincessFollower", "PrincessFollower", basePrefab));
        fieldPrefabs.Add(DummyType.PrinceFollower, GeneratePrefab<ParadeAvatarSettings>("FieldPrinceFollower", "PrinceFollower", basePrefab));
        fieldPrefabs.Add(DummyType.Prince2Follower, GeneratePrefab<ParadeAvatarSettings>("FieldPrince2Follower", "Prince2Follower", basePrefab));
        fieldPrefabs.Add(DummyType.QueenFollower, GeneratePrefab<ParadeAvatarSettings>("FieldQueenFollower", "QueenFollower", basePrefab));
        fieldPrefabs.Add(DummyType.KingFollower, GeneratePrefab<ParadeAvatarSettings>("FieldKingFollower", "KingFollower", basePrefab));

        nguiPrefabs.Add(DummyType.Knight, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIKnight", "Knight", basePrefab));
        nguiPrefabs.Add(DummyType.Minister, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIMinister", "Minister", basePrefab));
        nguiPrefabs.Add(DummyType.Princess, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIPrincess", "Princess", basePrefab));
        nguiPrefabs.Add(DummyType.Prince, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIPrince", "Prince", basePrefab));
        nguiPrefabs.Add(DummyType.Prince2, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIPrince", "Prince2", basePrefab));
        nguiPrefabs.Add(DummyType.Queen, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIQueen", "Queen", basePrefab));
        nguiPrefabs.Add(DummyType.King, GeneratePrefab<ParadeNGUIAvatarSettings>("NGUIKing", "King", basePrefab));
    }

    public ParadeAvatarControl GenerateControl(DummyAvatarModel avatar, Vector3 startPos)
    {
        // For a type missing from fieldPrefabs, GetPrefab logs an error and returns null, and that
        // null reaches InstantiateTo here.
        var control = GetPrefab(avatar).InstantiateTo<ParadeAvatarControl>(transform);
        control.Initialize(avatar);
        control.gameObject.name = avatar.type.ToString();
        control.Position = startPos;

        // Registering here is what makes FindControlByID, DestroyControl and the talk loops see
        // this control.
        controllers.Add(control);
        FarmRoot.Instance.Put(control);

        return control;
    }

    public T GenerateControl<T>(DummyAvatarModel avatar, Vector3 startPos) where T : ParadeAvatarControl
    {
        // The cast yields null when the created control is not a T, yet the control stays
        // registered and placed.
        return GenerateControl(avatar, startPos) as T;
    }

    /// <summary>
    /// NGUIで生成
    /// </summary>
    /// <param name="avatar"></param>
    /// <param name="targetParent"></param>
    /// <returns></returns>
    public NGUIParadeAvatarControl GenerateNGUIControl(DummyAvatarModel avatar, GameObject targetParent)
    {
        // The control goes under targetParent and is not added to controllers, so the caller owns
        // its lifetime.
        var control = GetNGUIPrefab(avatar).InstantiateTo<NGUIParadeAvatarControl>(targetParent.transform);
        control.Initialize(avatar, null);

        return control;
    }

    Prefab GetPrefab(DummyAvatarModel avatar)
    {
        // An unmapped type, for example KnightFollower in the field table's absence, logs the
        // avatar's name and yields null instead of throwing.
        if (fieldPrefabs.ContainsKey(avatar.type))
        {
            return fieldPrefabs[avatar.type];
        }
        else
        {
            Debug.LogError("Can't Generate ParadeAvatarControl: " + avatar.name);
            return null;
        }
    }

    Prefab GetNGUIPrefab(DummyAvatarModel avatar)
    {
        // Only the seven main types are present here; any follower type takes the error branch.
        if (nguiPrefabs.ContainsKey(avatar.type))
        {
            return nguiPrefabs[avatar.type];
        }
        else
        {
            Debug.LogError("Can't Generate NGUIParadeAvatarControl: " + avatar.name);
            return null;
        }
    }

    public ParadeAvatarControl FindControlByID(int avatarID)
    {
        // Returns the first registered control whose Id matches, or null when none does.
        return controllers.Find(c => c.Id == avatarID);
    }

    /// <summary>
    /// 指定のコントロールを取得
    /// </summary>
    /// <param name="avatarID"></param>
    /// <returns></returns>
    public T FindControlByID<T>(int avatarID) where T : ParadeAvatarControl
    {
        // Also null when the matching control is not a T.
        return FindControlByID(avatarID) as T;
    }

    /// <summary>
    /// 対象のコントロールを削除
    /// </summary>
    /// <param name="control"></param>
    public void DestroyControl(ParadeAvatarControl control)
    {
        // A control that was never registered still gets destroyed, since List.Remove just returns
        // false for it.
        if (control == null) { return; }

        controllers.Remove(control);
        // This destroys the whole game object, and Unity defers the destruction to the end of the
        // frame.
        Destroy(control.gameObject);
    }

    /// <summary>
    /// 生成した全てのキャラクターを削除します
    /// </summary>
    public void DestroyAllControls()
    {
        // 削除時にリストから外されるので
        // 削除する分をコピーする
        foreach (var control in new List<ParadeAvatarControl>(controllers))
        {
            DestroyControl(control);
        }

        controllers.Clear();
    }

    /// <summary>
    /// 会話を一時無効化する
    /// </summary>
    public void SuspendTalkControllers()
    {
        // Only tracked field controls are visited, and those without a ParadeNobleTalkController
        // are skipped.
        foreach (var control in controllers)
        {
            var controller = control.GetComponent<ParadeNobleTalkController>();

            if (controller != null)
            {
                controller.Suspend();
            }
        }
    }

    /// <summary>
    /// 会話を再有効化する
    /// </summary>
    public void ResumeTalkControllers()
    {
        // Mirrors SuspendTalkControllers over the same list, and no count of suspends is kept
        // here.
        foreach (var control in controllers)
        {
            var controller = control.GetComponent<ParadeNobleTalkController>();

            if (controller != null)
            {
                controller.Resume();
            }
        }
    }
}
