/*
 * Represents one owned item: its master ID, a clamped amount, an ungained flag and a lazily loaded
 * master record. IncreaseAmount and DecreaseAmount keep the amount within 0 to AmountMax, and
 * IsEnough checks stock before use. IsAvailable tests the master record's gender and limit rules
 * against an avatar's abilities and skill levels. Vend raises the local amount and then asks the
 * item API to buy with crystals.
 */
using UnityEngine;
using UniRx;
using UniLinq;
using UniPromise;
using Model;

/// <summary>
/// ユーザーが所持するアイテム
/// </summary>
public class ItemModel : BaseModel
{
    //MARK: - Constants
    /// <summary>
    /// 所持数上限
    /// </summary>
    public static readonly int AmountMax = 999999999;

	//MARK: - Initializer
	public ItemModel ()
	{
	}

    //MARK: - Properties
    public int mstItemId;

    public int amount;

	bool isUngained;
	public bool IsUngained {
		get {
			return isUngained;
		}
		set {
			isUngained = value;
		}
	}

    //MARK: - Methods
    /// <summary>
    /// 数を増やす
    /// </summary>
    /// <param name="v">V.</param>
    public void IncreaseAmount(int v)
	{
		// Clamps to 0..AmountMax, so 999999990 plus 20 becomes 999999999. Any call, even with 0,
		// marks the item as gained.
		amount = Mathf.Clamp(amount + v, 0, AmountMax);
		isUngained = false;
	}

    /// <summary>
    /// 数を減らす
    /// </summary>
    /// <param name="v">V.</param>
    public void DecreaseAmount(int v)
	{
		// Never goes below 0, so 3 minus 5 gives 0. The ungained flag is left as it is.
		amount = Mathf.Clamp(amount - v, 0, AmountMax);
	}

    /// <summary>
    /// 消費量に満たないなら false
    /// </summary>
    /// <returns><c>true</c>, if enough was ised, <c>false</c> otherwise.</returns>
    /// <param name="useAmount">Use amount.</param>
    public bool IsEnough(int useAmount)
	{
		// With a non-negative amount, a request of 0 or less is always enough.
		if (this.amount < useAmount) {
			return false;
		} else {
			return true;
		}
	}

	MstItem _mstItem;

	public MstItem Mst {
		get {
			// A null lookup is not cached and is retried on the next access. A record that is
			// found stays cached even if mstItemId changes later.
			return _mstItem = _mstItem ?? MstItem.FindById (mstItemId);
		}
	}

	/// <summary>
	/// 渡されたキャラによってそのアイテムが使用可能かどうか
	/// </summary>
    /// <param name="avatar">The avatar model.</param>
    public bool IsAvailable(AvatarModel avatar)
	{
		// Loads the master record through Mst, so the cached field below is populated.
		if (avatar == null || Mst == null) {
			return false;
		}

		// A male-only or female-only flag must match the avatar's gender; an item with neither
		// flag passes this check.
		var isGenderable = true;
		if (_mstItem.IsUsableOnlyMale) {
			isGenderable = avatar.gender == AvatarModel.Gender.Male;
		} else if (_mstItem.IsUsableOnlyFemale) {
			isGenderable = avatar.gender == AvatarModel.Gender.Female;
		}

		if (!isGenderable) {
			return false;
		}

		var isUsable = false;

		// Only the first matching category is checked, and the limit is exclusive: vitality 49
		// with LimitValue 50 is usable, but 50 is not. An item in none of these categories is
		// never usable.
		if (_mstItem.IsVitality()) {
			isUsable = avatar.ability.vitality < _mstItem.LimitValue;
		} else if (_mstItem.IsIntelligence()) {
			isUsable = avatar.ability.intelligence < _mstItem.LimitValue;
		} else if (_mstItem.IsCharm()) {
			isUsable = avatar.ability.charm < _mstItem.LimitValue;
		} else if (_mstItem.IsPersonality()) {
            //性格値を上昇するなら超えていたら false
            //性格値を下降するなら下回ってたら false
            if (_mstItem.Power > 0) {
				isUsable = avatar.ability.personality < _mstItem.LimitValue;
			} else {
				isUsable = avatar.ability.personality > _mstItem.LimitValue;
			}
		} else if (_mstItem.IsFarming()) {
			isUsable = avatar.skill.FarmingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsFishing()) {
			isUsable = avatar.skill.FishingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsHunting()) {
			isUsable = avatar.skill.HuntingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsMining()) {
			isUsable = avatar.skill.MiningLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsSmithing()) {
			isUsable = avatar.skill.SmithingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsCooking()) {
			isUsable = avatar.skill.CookingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsTailoring()) {
			isUsable = avatar.skill.TailoringLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsTalking()) {
			isUsable = avatar.skill.TalkingLevel < _mstItem.LimitValue;
		} else if (_mstItem.IsVoyaging()) {
			isUsable = avatar.skill.VoyagingLevel < _mstItem.LimitValue;
		}

		return isUsable;
	}

    /// <summary>
    /// クリスタルで購入する
    /// </summary>
    /// <param name="requireAmount">Require amount.</param>
    /// <param name="mstFacilityId">Mst facility identifier.</param>
    public Promise<UniRx.Unit> Vend(int requireAmount, int? mstFacilityId) {
		// If crystals are below the unit price times the count, nothing changes and the promise
		// resolves at once. For example, 3 items at 10 each need 30.
		if (Game.User.Crystal < Mst.Crystal * requireAmount) {
			return new ResolvedPromise<UniRx.Unit> (UniRx.Unit.Default);
		}
		// The local amount rises before the server call and is not rolled back here if that call
		// fails.
		IncreaseAmount(requireAmount);
		return Api.ItemApi.Vend(Mst, requireAmount, mstFacilityId);
	}
}
