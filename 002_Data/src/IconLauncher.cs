/*
 * Spawns the reward and feedback icons shown on the UI by instantiating one of three serialized
 * prefabs (homing, pop or fall), then handing the new component a mode, a start position and an
 * amount through its Initialize variant. Callers that start from a scene object first pass its
 * transform through WorldToUIPoint, which maps an in-game camera position onto the UI camera's
 * space. Experience and rank variants return null instead of spawning while the user is
 * level-restricted or at max rank, so callers must allow a null result. CreateHomingProductIcons
 * spawns a list of product icons one at a time through a coroutine on this singleton.
 */
using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class IconLauncher : SingletonBehaviour<IconLauncher>
{
    /// <summary>
    /// One entry of a batch for CreateHomingProductIcons: where the icon starts, which item it
    /// shows and the amount passed to its Initialize.
    /// </summary>
    public struct HomingProductIconInfo
    {
        public Vector3 startPos;
        public MstItem mstItem;
        public int amount;

        public HomingProductIconInfo(Vector3 startPos, MstItem mstItem, int amount)
        {
            this.startPos = startPos;
            this.mstItem = mstItem;
            this.amount = amount;
        }
    }

    public enum Type
    {
        Homing,
        Popup,
        Fall,
    }

    // プレハブ
    [SerializeField] Prefab homingIcon;
    [SerializeField] Prefab popIcon;
    [SerializeField] Prefab fallIcon;

    // 動作
    public Vector3 WorldToUIPoint(Transform transform)
    {
        // Uses the transform's world position, so a moving object gives the point at the moment of
        // the call.
        return WorldToUIPoint(transform.position);
    }
    Vector3 WorldToUIPoint(Vector3 position)
    {
        // The screen point keeps the depth from the in-game camera in z, and that same z is then
        // used as the distance for the UI camera's ScreenToWorldPoint.
        Vector3 screen = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(position);
        return UICamera.mainCamera.ScreenToWorldPoint(screen);
    }
    public HomingIcon CreateHomingMoneyIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.Money, startPos, amount);
    }
    public HomingIcon CreateHomingCrystalIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.Crystal, startPos, amount);
    }
    public HomingIcon CreateHomingExpIcon(Vector3 startPos, int amount)
    {
        // No experience icon is spawned while the user's level is restricted; the caller gets null
        // and must check for it.
        if (Game.User.IsLevelRestricted)
        {
            return null;
        }

        return GenerateHomingIcon().Initialize(HomingIcon.Mode.ExpPoint, startPos, amount);
    }
    public HomingIcon CreateHomingRankIcon(Vector3 startPos, int amount)
    {
        // At max rank a rank point icon would mean nothing, so nothing is created and null is
        // returned.
        if (Game.User.IsRankMax)
        {
            return null;
        }

        return GenerateHomingIcon().Initialize(HomingIcon.Mode.RankPoint, startPos, amount);
    }
    public HomingIcon CreateHomingProductIcon(Vector3 startPos, MstItem mstItem, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.Product, startPos, amount, mstItem);
    }
    public HomingIcon CreateHomingCostumeIcon(Vector3 startPos, MstCostume mstCostume, MstCostumeColor mstColor, int amount)
    {
        return GenerateHomingIcon().InitializeAsCostume(startPos, mstCostume, mstColor, amount);
    }
    public HomingIcon CreateHomingApparelIcon(Vector3 startPos, MstItem mstItem, int amount)
    {
        return GenerateHomingIcon().InitializeAsApparel(startPos, amount, mstItem);
    }
    public HomingIcon CreateHomingDecorationIcon(Vector3 startPos, string imagePath, int amount)
    {
        return GenerateHomingIcon().InitializeForDecoration(startPos, amount, imagePath);
    }
    /// <summary>
    /// Same null rule as the homing experience icon, but the icon starts in the PoolingExpPoint
    /// mode.
    /// </summary>
    public HomingIcon CreatePoolingExpIcon(Vector3 startPos, int amount)
    {
        if (Game.User.IsLevelRestricted)
        {
            return null;
        }

        return GenerateHomingIcon().Initialize(HomingIcon.Mode.PoolingExpPoint, startPos, amount);
    }
    public HomingIcon CreatePoolingRankIcon(Vector3 startPos, int amount)
    {
        if (Game.User.IsRankMax)
        {
            return null;
        }

        return GenerateHomingIcon().Initialize(HomingIcon.Mode.PoolingRankPoint, startPos, amount);
    }
    
    public HomingIcon CreateHomingBalloonPointIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.BalloonPoint, startPos, amount);
    }
    
    public HomingIcon CreateHomingNeighborBalloonPointIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.NeighborBalloonPoint, startPos, amount);
    }

    public HomingIcon CreateHomingBusinessPointIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.BusinessPoint, startPos, amount);
    }

    public HomingIcon CreateHomingBestFriendPointIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.BestFriendPoint, startPos, amount);
    }

    public HomingIcon CreateHomingParadePointIcon(Vector3 startPos, int amount)
    {
        return GenerateHomingIcon().Initialize(HomingIcon.Mode.BusinessPoint, startPos, amount);
    }

    public HomingIcon CreateHomingParadeCheerPointIcon(Vector3 startPos, Transform target, int amount)
    {
        return GenerateHomingIcon().InitializeAsCheerPoint(startPos, target, amount);
    }

    public HomingIcon CreateHomingParadeBonusCheerPointIcon(Vector3 startPos, Transform target, int amount)
    {
        return GenerateHomingIcon().InitializeAsBonusCheerPoint(startPos, target, amount);
    }
    
    public HomingIcon CreateHomingTradeFriendShipPointIcon(Vector3 startPos, Transform target, int amount)
    {
        return GenerateHomingIcon().InitializeAsTradeFriendShipPoint(startPos, target, amount);
    }

    /// <summary>
    /// Pop icons reuse the experience and rank guards, so these also return null when the user
    /// cannot gain that kind of point.
    /// </summary>
    public IconEffect CreatePopExpIcon(Vector3 startPos, int amount)
    {
        if (Game.User.IsLevelRestricted)
        {
            return null;
        }

        return GeneratePopIcon().Initialize(IconEffect.Mode.ExpPoint, startPos, amount);
    }
    public IconEffect CreatePopRankIcon(Vector3 startPos, int amount)
    {
        if (Game.User.IsRankMax)
        {
            return null;
        }

        return GeneratePopIcon().Initialize(IconEffect.Mode.RankPoint, startPos, amount);
    }
    public IconEffect CreatePopTextIcon(Vector3 startPos, string title, int amount, System.Func<float, bool> onProgress = null)
    {
        return GeneratePopIcon().InitializeWithText(title, startPos, amount, onProgress);
    }

    /// <summary>
    /// onFinish is passed to the icon's Initialize, so the caller can react when that fall icon
    /// reports it has finished.
    /// </summary>
    public IconEffect CreateFallMoneyIcon(Vector3 startPos, int amount, System.Action onFinish = null)
    {
        return GenerateFallIcon().Initialize(IconEffect.Mode.Money, startPos, amount, onFinish);
    }
    public IconEffect CreateFallCrystalIcon(Vector3 startPos, int amount)
    {
        return GenerateFallIcon().Initialize(IconEffect.Mode.Crystal, startPos, amount);
    }
    public IconEffect CreateFallProductIcon(Vector3 startPos, int amount, string imagePath, System.Action onFinish = null)
    {
        return GenerateFallIcon().InitializeWithProduct(imagePath, startPos, amount, onFinish);
    }
    public IconEffect CreateFallTextIcon(Vector3 startPos, string title, int amount, System.Func<float, bool> onProgress = null)
    {
        return GenerateFallIcon().InitializeWithText(title, startPos, amount, onProgress);
    }

    /// <summary>
    /// Every call makes a new instance; the icons are not pooled here, and the returned component
    /// is whatever the prefab carries.
    /// </summary>
    HomingIcon GenerateHomingIcon()
    {
        return Instantiate(homingIcon.gameObject).GetComponent<HomingIcon>();
    }
    FallIcon GenerateFallIcon()
    {
        return Instantiate(fallIcon.gameObject).GetComponent<FallIcon>();
    }
    PopIcon GeneratePopIcon()
    {
        return Instantiate(popIcon.gameObject).GetComponent<PopIcon>();
    }

    /// <summary>
    /// Returns at once; icons keep spawning afterwards at the given spacing, and the coroutine
    /// belongs to this singleton, so it ends if the singleton's object is disabled or destroyed.
    /// </summary>
    public void CreateHomingProductIcons(List<HomingProductIconInfo> iconInfo, float creatIntervalSeconds)
    {
        StartCoroutine(CreateHomingProductIconRoutine(iconInfo, creatIntervalSeconds));
    }
    IEnumerator CreateHomingProductIconRoutine(List<HomingProductIconInfo> iconInfo, float createIntervalSeconds)
    {
        // An empty list yields nothing and the routine ends at once.
        foreach (var info in iconInfo)
        {
            GenerateHomingIcon().Initialize(HomingIcon.Mode.Product, info.startPos, info.amount, info.mstItem);

            // The wait also follows the last icon, so the routine ends one interval after the
            // final spawn; for three entries at 0.2 s, icons appear at 0, 0.2 and 0.4 s.
            yield return new WaitForSeconds(createIntervalSeconds);
        }
    }
}
