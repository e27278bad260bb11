/*
 * Places avatars that visit the farm: one per visiting user, one per shopper and a single butler
 * teacher, each in a strip of a grid area set in the inspector. Initialize keeps the caller's
 * lists by reference and creates avatars only for entries that have none in visits yet. It skips
 * the teacher during the tutorial. Detach takes an avatar out of visits and destroys its object,
 * and it can also remove the avatar's model from the held lists. SwitchLayoutEdit detaches every
 * avatar but keeps the models, so SwitchUserData rebuilds them from the same lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class VisitedAvatarManager : ControlManagerBase
{
    [SerializeField]
    Prefab visitedNeighborHeadAvatarPreafb;
    [SerializeField]
    Prefab visitedShoppingAvatarPrefab;
    [SerializeField]
    Prefab teacherButlerPrefab;
    /// <summary>
    /// Each area is a start tile and a size in tiles, and GetVisitedCoordinates turns them into
    /// plane coordinates.
    /// </summary>
    [SerializeField]
    GridUV neighborAreaStart;
    [SerializeField]
    GridUV neighborAreaSize;
    [SerializeField]
    GridUV shoppingAreaStart;
    [SerializeField]
    GridUV shoppingAreaSize;
    [SerializeField]
    GridUV teacherButlerAreaStart;
    [SerializeField]
    GridUV teacherButlerAreaSize;

    /// <summary>
    /// These lists are replaced by the caller's own lists in Initialize, so Detach and Clear also
    /// change the caller's lists.
    /// </summary>
    List<VisitingUserModel> visitors = new List<VisitingUserModel>();
    List<VisitingShopperModel> shoppers = new List<VisitingShopperModel>();

    /// <summary>
    /// Every live avatar of all three kinds is kept here, and the initializers search it to avoid
    /// duplicates.
    /// </summary>
    List<VisitedAvatar> visits = new List<VisitedAvatar>();

    /// <summary>
    /// Only the lists are emptied, and no avatar object is destroyed here.
    /// </summary>
    public void Clear()
    {
        visitors.Clear();
        shoppers.Clear();
        visits.Clear();
    }

    public void Initialize(List<VisitingUserModel> visitors, List<VisitingShopperModel> shoppers)
    {
        this.visitors = visitors;
        this.shoppers = shoppers;

        InitializeNeighbors();
        InitializeShoppers();

        // During the tutorial no teacher is made, but the public InitializeTeacher can add one
        // later.
        if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            InitializeTeacher();
        }
    }

    #region Neighbors

    void InitializeNeighbors()
    {
        // Neighbors already shown are found by comparing History with ==, so repeated calls add
        // only the missing visitors.
        var neighborAvatars = visits.Where(v => v is VisitedNeighborHeadAvatar).Select(v => v as VisitedNeighborHeadAvatar).ToList();
        for (var i = 0; i < visitors.Count; i++)
        {
            var visitor = visitors[i];
            if (neighborAvatars.Exists(n => n.History == visitor)) { continue; }

            // Slots come from the index in visitors, so shown visitors keep their slots; for
            // example, with 3 visitors and the second already present, the new ones take slots 0
            // and 2 of 3.
            var coordinates = GetVisitedCoordinates(i, visitors.Count, neighborAreaStart, neighborAreaSize);
            GenerateVisitedNeighborHeadAvatar(visitor, coordinates);
        }
    }

    #endregion

    #region Shoppers

    void InitializeShoppers()
    {
        var shoppingAvatars = visits.Where(v => v is VisitedShoppingAvatar).Select(v => v as VisitedShoppingAvatar).ToList();
        for (var i = 0; i < shoppers.Count; i++)
        {
            var shopper = shoppers[i];
            if (shoppingAvatars.Exists(n => n.Shopper == shopper)) { continue; }

            // Same slot rule as neighbors, and shoppers have no recalculation method to close
            // gaps.
            var coordinates = GetVisitedCoordinates(i, shoppers.Count, shoppingAreaStart, shoppingAreaSize);
            GenerateVisitedShoppingAvatar(shopper, coordinates);
        }
    }

    #endregion

    #region Externals

    public void InitializeTeacher(bool dispMessage = true)
    {
        // At most one teacher exists, and when one is present, dispMessage is ignored.
        if (visits.Exists(v => v is TeacherButler)) { return; }

        // The teacher takes the whole teacher area as its single slot, index 0 of 1.
        var coordinates = GetVisitedCoordinates(0, 1, teacherButlerAreaStart, teacherButlerAreaSize);
        AvatarControl control = null;

        // A collaboration event with a non-Butler category asks for its own butler, and a null
        // result falls back to the plain Butler NPC.
        if (Game.Evt.IsCollaboration && Game.Evt.collaboration.category != EvtCollaboration.Category.Butler)
        {
            control = AvatarManager.NpcAvatars.CallCollaborationButler(Game.Evt.collaboration.category);
        }
        if (control == null)
        {
            control = AvatarManager.NpcAvatars.CallAvatar(DummyType.Butler, ComStatus.VisitedNeighbor);
        }
        
        var teacher = FarmRoot.Instance.Instantiate<TeacherButler>(teacherButlerPrefab);
        teacher.Initialize(control, coordinates.startPos, coordinates.sizeU, coordinates.sizeV, dispMessage);

        visits.Add(teacher);
    }

    public VisitedAvatar FindByControl(AvatarControl control)
    {
        // Returns the first avatar whose Control equals the argument, or null.
        return visits.Find(a => a.Control == control);
    }

    public T FindByControl<T>(AvatarControl control) where T : VisitedAvatar
    {
        return FindByControl(control) as T;
    }

    #endregion

    #region Privates

    /// <summary>
    /// 訪問エリアの座標計算結果.
    /// </summary>
    public class VisitedCoordinates
    {
        public Vector2 startPos;
        public float sizeU;
        public float sizeV;

        public VisitedCoordinates(Vector2 startPos, float sizeU, float sizeV)
        {
            this.startPos = startPos;
            this.sizeU = sizeU;
            this.sizeV = sizeV;
        }
    }

    /// <summary>
    /// The V length is split evenly, and slot n starts n spaces along AxisV from the area's top
    /// tile. For example, with v=4, u=2, TileLength 2 and 3 avatars: V=8, space≈2.67, slot 1 starts
    /// 2.67 along V, and its size is 4 by 2.67. Callers only reach this with a count of at least 1.
    /// </summary>
    VisitedCoordinates GetVisitedCoordinates(int number, int avatarCount, GridUV areaStart, GridUV areaSize)
    {
        Vector2 tileTop = FarmRoot.Territory.Tiles.TileTop(areaStart);
        Vector2 axisV = FarmRoot.Territory.Tiles.AxisV;
        float areaSizeU = areaSize.u * FarmRoot.Territory.Tiles.TileLength;
        float areaSizeV = areaSize.v * FarmRoot.Territory.Tiles.TileLength;
        float avatarSpace = areaSizeV / avatarCount;
        Vector2 visitedAvatarStarPos = tileTop + (number * avatarSpace) * axisV;
        float areaU = areaSizeU;
        float areaV = avatarSpace;

        return new VisitedCoordinates(visitedAvatarStarPos, areaU, areaV);
    }

    void GenerateVisitedNeighborHeadAvatar(VisitingUserModel visitor, VisitedCoordinates coordinates)
    {
        // The control is made first and then wrapped. History is set before Initialize, and the
        // duplicate check in InitializeNeighbors relies on it.
        var control = AvatarManager.Avatars.GenerateVisitedNeighbor(visitor);

        var avatar = FarmRoot.Instance.Instantiate<VisitedNeighborHeadAvatar>(visitedNeighborHeadAvatarPreafb);
        avatar.History = visitor;
        avatar.Initialize(control, coordinates.startPos, coordinates.sizeU, coordinates.sizeV);

        visits.Add(avatar);
    }

    void GenerateVisitedShoppingAvatar(VisitingShopperModel shopper, VisitedCoordinates coordinates)
    {
        var control = AvatarManager.Avatars.GenerateVisitedShoppingAvatar(shopper);

        var avatar = FarmRoot.Instance.Instantiate<VisitedShoppingAvatar>(visitedShoppingAvatarPrefab);
        // Shopper is the key that InitializeShoppers uses to skip shoppers already shown.
        avatar.Shopper = shopper;
        avatar.Initialize(control, coordinates.startPos, coordinates.sizeU, coordinates.sizeV);

        visits.Add(avatar);
    }

    #endregion

    #region Edits

    /// <summary>
    /// With removeModel false, the model stays in its list, so the next initializer call recreates
    /// the avatar. The teacher has no model list and is only removed from visits.
    /// </summary>
    public void Detach(VisitedAvatar visited, bool removeModel = true)
    {
        visits.Remove(visited);

        if (removeModel)
        {
            if (visited is VisitedNeighborHeadAvatar)
            {
                visitors.Remove((visited as VisitedNeighborHeadAvatar).History);
            }
            else if (visited is VisitedShoppingAvatar)
            {
                shoppers.Remove((visited as VisitedShoppingAvatar).Shopper);
            }
        }

        Destroy(visited.gameObject);
    }

    /// <summary>
    /// Respaces the remaining neighbors by their order in visits; for example, 2 left after a
    /// Detach each take half the area. Shoppers are not moved.
    /// </summary>
    public void RecalculateNeighborCoordinates()
    {
        var neighbors = new List<VisitedNeighborHeadAvatar>();
        foreach (var avatar in visits)
        {
            var neighbor = avatar as VisitedNeighborHeadAvatar;
            if (neighbor == null) { continue; }
            neighbors.Add(neighbor);
        }
        for (var i = 0; i < neighbors.Count; i++)
        {
            var coordinates = GetVisitedCoordinates(i, neighbors.Count, neighborAreaStart, neighborAreaSize);
            neighbors[i].SetArea(coordinates.startPos, coordinates.sizeU, coordinates.sizeV);
        }
    }

    #endregion

    #region Layout & User


    public UniPromise.Promise<UniRx.Unit> SwitchLayoutEdit()
    {
        // 一時的に外す
        var all = new List<VisitedAvatar>(visits);
        // The loop walks a copy because Detach removes entries from visits, and changing a List
        // while iterating it with foreach throws.
        foreach (var item in all)
        {
            Detach(item, false);
        }

        // All work is synchronous, so an already-resolved promise is returned.
        return new UniPromise.ResolvedPromise<UniRx.Unit>(UniRx.Unit.Default);
    }

    public UniPromise.Promise<UniRx.Unit> SwitchUserData(UserModel user)
    {
        // Only avatars missing from visits are created from the held lists, and the teacher is
        // added without its message.
        InitializeNeighbors();
        InitializeShoppers();
        InitializeTeacher(false);
        return new UniPromise.ResolvedPromise<UniRx.Unit>(UniRx.Unit.Default);
    }
    #endregion
}
