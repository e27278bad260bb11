/*
 * Shows a trade city's friendship level-up cut-in. Initialize sets the level labels and selects
 * that city's master friendship activations whose required level lies above oldLv and up to newLv.
 * Each activation becomes a TradeCityFriendshipUnlockIcon, unless it lacks an asset path or is an
 * ocean route that is unavailable or reverse. Each icon decides its own new badge, amount text,
 * required-level card, decoration marker and dimming from the activation, the user's level and the
 * city state. newLv is passed down so enhancement amounts can be taken as a difference between
 * levels.
 */
using Model;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 交流都市好感度レベルアップカットインクラス
/// </summary>
public class CutinTradeCityFriendshipLevelUpWindow : CutinWindowBase
{
    [SerializeField]
    private UILabel oldLvLabel;

    [SerializeField]
    private UILabel newLvLabel;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private Prefab UnlockFacilityPrefab;

    private int newLv;

    public Action onFinish;

    protected override void OnAppear()
    {
        // The level-up sound is started before the base appearance logic runs.
        SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_trade_friendship_lvup");
        /**警告対応:AnotherActive*/
        base.OnAppear();
        /**警告対応:AnotherActive*/
    }

    /// <summary>
    /// レベルアップ名誉の表示
    /// </summary>
    /// <param name="oldLv">変更前レベル</param>
    /// <param name="newLv">変更後レベル</param>
    public void Initialize(MstCity mstCity, int oldLv, int newLv)
    {
        ReceiveSettings(CutinType.LevelUp);

        // Kept so each icon can compute enhancement amounts against the new level.
        this.newLv = newLv;
        oldLvLabel.text = oldLv.ToString();
        newLvLabel.text = newLv.ToString();

        // The lower bound is exclusive so levels reached earlier are not shown again. For example,
        // going from 2 to 4 includes required levels 3 and 4 only. The query is evaluated lazily
        // by the loop below.
        var activations = Game
            .Mst
            .CityFriendshipActivations
            .Where(activation => activation.MstCity == mstCity && activation.RequiredLevel > oldLv && activation.RequiredLevel <= newLv);

        foreach (var activation in activations)
        {
            CreateUnlockIcon(activation);
        }

        grid.Reposition();
    }

    /// <summary>
    /// ユーザー情報・マスターから表示するかどうかを判定して
    /// 無ければアイコン生成
    /// </summary>
    /// <param name="activation"></param>
    private void CreateUnlockIcon(MstCityFriendshipActivation activation)
    {
        // An activation without an asset path produces no icon at all.
        if (string.IsNullOrEmpty(activation.AssetPath))
        {
            return;
        }

        // 入港可能な場合にアイコンを表示する
        if (activation.IsOceanRoute)
        {
            // Ocean-route icons appear only for routes that are available and not marked reverse.
            if (!activation.MstOceanRoute.IsAvailable ||
                activation.MstOceanRoute.Reverse)
            {
                return;
            }
        }

        var icon = Util.InstantiateTo<TradeCityFriendshipUnlockIcon>(grid.gameObject, UnlockFacilityPrefab);
        icon.Initialize(activation, newLv);
    }
}

/// <summary>
/// 交流都市好感度レベルアップカットイン報酬アイコンクラス。
/// 好感度レベルアップ時に、表示される報酬のアイコン
/// </summary>
public class TradeCityFriendshipUnlockIcon : UnlockIcon
{
    [SerializeField]
    private Prefab tradeItemRequiredLevelPrefab;

    [SerializeField]
    private GameObject actionDecoration;

    private MstCityFriendshipActivation activation;
    private int newLv;

    public void Initialize(MstCityFriendshipActivation activation, int newLv)
    {
        this.newLv = newLv;
        // activation must be stored before the base Initialize, because that call runs the
        // overridden SetAmountLabel, which reads it.
        this.activation = activation;
        // The amount passed is always 0; SetAmountLabel replaces it with 1 for a city party or
        // with the probability gain for an enhancement.
        Initialize(activation.AssetPath, 0, IsNewProduct(activation));

        if (activation.IsCityProduct)
        {
            ShowTradeItemRequiredLevel(activation.MstCityProduct, Game.User, activation.RequiredLevel);
        }

        // For a souvenir that is a decoration facility, the decoration marker follows whether its
        // shop entry is Playable.
        if (activation.IsCitySouvenir && activation.MstCitySouvenir.IsDecorationFacility)
        {
            actionDecoration.SetActive(MstShop.FindByFacilityID(activation.MstCitySouvenir.ProductId).Playable);
        }

        // Only city products can be dimmed. This happens when the product is not exchangeable in
        // the city's current state, or when it is an item whose recipe needs a higher user level.
        if (!IsExchangableProduct(activation) || !IsUsableItem(activation))
        {
            ToneDown();
        }
    }

    /// <summary>
    /// 要求レベルを表示する
    /// </summary>
    /// <param name="mstProduct"></param>
    /// <param name="user"></param>
    /// <param name="level"></param>
    private void ShowTradeItemRequiredLevel(MstCityProduct mstProduct, UserModel user, int level)
    {
        var tradeItemCard = tradeItemRequiredLevelPrefab.InstantiateTo<TradeItemRequiredLevelView>(transform);
        tradeItemCard.Initialize(mstProduct, user, level);

        if (mstProduct.IsDecoration)
        {
            actionDecoration.SetActive(MstShop.FindByFacilityID(mstProduct.MstFacility.Id).Playable);
        }
    }

    /// <summary>
    /// アイコンを薄暗くする
    /// </summary>
    private void ToneDown()
    {
        UISpriteHelper.ToneDown(icon);
    }

    /// <summary>
    /// 交換対象の商品かどうかを判定する
    /// </summary>
    /// <returns></returns>
    private bool IsExchangableProduct(MstCityFriendshipActivation activation)
    {
        if (!activation.IsCityProduct)
        {
            return true;
        }

        var cityId = activation.MstCity.Id;
        // The user's trade-ship city is looked up by the activation's city ID, and its state
        // decides exchangeability.
        var city = Game.User.TradeShip.Cities.Find(c => c.MstCity.Id == cityId);
        return activation.MstCityProduct.IsExchangable(city);
    }

    /// <summary>
    /// 使用可能なアイテムかどうかを判定する
    /// 使用可能とはレベルが足りていないため作成できないかどうかを判定する
    /// </summary>
    /// <returns></returns>
    private bool IsUsableItem(MstCityFriendshipActivation activation)
    {
        if (!activation.IsCityProduct)
        {
            return true;
        }

        var p = activation.MstCityProduct;

        // Non-item products count as usable. An item product is usable when its recipe's required
        // level is at most the user's level.
        return !p.IsItem ||
            Game.Mst.ItemRecipes.FindById(p.MstItem.Id).RequiredLevel <= Game.User.Level;
    }

    /// <summary>
    /// New表示するかどうかを判定する
    /// </summary>
    /// <returns></returns>
    private bool IsNewProduct(MstCityFriendshipActivation activation)
    {
        // 入港可能になった物はnewアイコンを付ける
        if (activation.IsOceanRoute)
        {
            return true;
        }

        // Enhancement and party activations get the new badge only while the user's current city
        // is at friendship level 1.
        if (activation.IsCityEnhance || activation.IsCityCityParty)
        {
            // 好感度が1の時は未開放なので、newアイコンを必ず付ける
            if (Game.User.TradeShip.CurrentCity.FriendshipLevel == 1)
            {
                return true;
            }

            return false;
        }

        // Activations other than ocean routes, enhancements, parties and city products never get
        // the badge.
        if (!activation.IsCityProduct)
        {
            return false;
        }

        var p = activation.MstCityProduct;

        // ユーザーのレベルと要求レベルを比較して、
        // 商品要求レベル > ユーザーレベル の物にnewアイコンを付ける
        return p.IsItem &&
            Game.Mst.ItemRecipes.FindById(p.MstItem.Id).RequiredLevel > Game.User.Level;
    }

    /// <summary>
    /// 個数を表示する処理を上書き
    /// それ以外は親と同様に表示する
    /// </summary>
    /// <param name="amount"></param>
    protected override void SetAmountLabel(int amount)
    {
        // A city party always shows an amount of 1.
        if (activation.IsCityCityParty)
        {
            amount = 1;
        }

        if (activation.IsCityEnhance)
        {
            // The enhancement amount is the probability gain of the last level step only. For
            // example, values of 5 at level 3 and 8 at level 4 give 3 when newLv is 4.
            var beforeLevel = Game.Mst.TradeSetting.EnhanceFriendshipProbability(newLv - 1);
            var afterLevel = Game.Mst.TradeSetting.EnhanceFriendshipProbability(newLv);
            amount = afterLevel - beforeLevel;
        }

        // A zero amount hides the label, as in the base class, but non-zero amounts use localized
        // formats instead of a plain plus sign.
        if (amount == 0)
        {
            amountLabel.gameObject.SetActive(false);
        }
        else
        {
            amountLabel.gameObject.SetActive(true);

            if (activation.IsCityEnhance)
            {
                amountLabel.text = Localization.Format("TradeShip.Friendship.UnlockIcon.Enhance", amount);
            }
            else
            {
                amountLabel.text = Localization.Format("TradeShip.Friendship.UnlockIcon.Normal", amount);
            }
        }
    }
}
