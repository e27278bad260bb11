/*
 * Turns trade-ship game values into display text, localization keys, sounds and avatar animations.
 * Numeric inputs are bucketed into enums by fixed thresholds, and enum names or values are spliced
 * into localization keys, so renaming or reordering an enum member changes the key it looks up.
 * Status texts can be wrapped in color tags: black for normal and red for warnings. Friendship
 * helpers read a city's level range to give points within the current level, and two checks open
 * confirmation windows as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TradeDecorator {
	/// <summary>
	/// Steps come in 200-point bands, and the member name becomes the last part of the ability text
	/// keys.
	/// </summary>
	enum StatusStep {
		VeryPoor, Poor, PrettyPoor, Normal, PrettyGood, Good, VeryGood
	}

	public enum PirateStrength {
		VeryLow, Low, Middle, High, VeryHigh
	}

	public enum PirateEscapeProbability {
		VeryLow, Low, Middle, High, VeryHigh
	}

	/// <summary>
	/// Thresholds are exclusive upper bounds: 199 is VeryPoor, 200 is Poor, 1200 and above is
	/// VeryGood, and negatives fall to VeryPoor.
	/// </summary>
	static StatusStep CalcStep(int amount)
	{
		if (amount < 200) { return StatusStep.VeryPoor; }
		if (amount < 400) { return StatusStep.Poor; }
		if (amount < 600) { return StatusStep.PrettyPoor; }
		if (amount < 800) { return StatusStep.Normal; }
		if (amount < 1000) { return StatusStep.PrettyGood; }
		if (amount < 1200) { return StatusStep.Good; }
		return StatusStep.VeryGood;
	}

	/// <summary>
	/// The scale is reversed, so a lower input means a stronger pirate; for example, 0.5 gives
	/// High, and 1.6 or more gives VeryLow.
	/// </summary>
	public static PirateStrength CalcPirateStrength(float strength)
	{
		if (strength < 0.4f) { return PirateStrength.VeryHigh; }
		if (strength < 0.8f) { return PirateStrength.High; }
		if (strength < 1.2f) { return PirateStrength.Middle; }
		if (strength < 1.6f) { return PirateStrength.Low; }
		return PirateStrength.VeryLow;
	}

	/// <summary>
	/// Input is on a 0-100 scale in bands of 20; for example, 59.9 gives Middle, and 80 and up
	/// gives VeryHigh.
	/// </summary>
	public static PirateEscapeProbability CalcPirateEscapeProbability(float probability)
	{
		if (probability < 20) { return PirateEscapeProbability.VeryLow; }
		if (probability < 40) { return PirateEscapeProbability.Low; }
		if (probability < 60) { return PirateEscapeProbability.Middle; }
		if (probability < 80) { return PirateEscapeProbability.High; }
		return PirateEscapeProbability.VeryHigh;
	}

	/// <summary>
	/// The key ends in the step name; for example, a sum of 450 looks up
	/// TradeShip.Avatar.Ability.Vitality.PrettyPoor.
	/// </summary>
	public static string AvatarAbilityVitalityText(int sum)
	{
		var text = string.Format("TradeShipAvatar.Ability.Vitality.{0}", CalcStep(sum).ToString());
		return Localization.Get(text);
	}

	public static string AvatarAbilityIntelligenceText(int sum)
	{
		var text = string.Format("TradeShipAvatar.Ability.Intelligence.{0}", CalcStep(sum).ToString());
		return Localization.Get(text);
	}

	public static string AvatarAbilityCharmText(int sum)
	{
		var text = string.Format("TradeShipAvatar.Ability.Charm.{0}", CalcStep(sum).ToString());
		return Localization.Get(text);
	}

	/// <summary>
	/// Finds the master row for this city at the given level and shows currentPoint out of that
	/// level's span, clamped to 0..span. A city with no next level shows MAX instead.
	/// </summary>
	public static string FriendshipPointRateText(TradeShipCityModel city, int currentLevel, int currentPoint)
	{
		if (!city.IsExistNextLevel) { return "MAX"; }

		var targetLevel = Game.Mst.CityLevels.Find(m => (m.MstCityId == city.MstCity.Id) && (m.Level == currentLevel));

		var pointRange = targetLevel.RangeMax - targetLevel.RangeMin;
		currentPoint = Mathf.Clamp(currentPoint, 0, pointRange);
		return string.Format("{0}/{1}", currentPoint, pointRange);
	}

	/// <summary>
	/// Converts a 0-1 rate back to points in the level's span, rounding up; for example, a span of
	/// 150 at rate 0.51 gives 76.5, which becomes 77.
	/// </summary>
	public static int FriendshipCurrentPoint(TradeShipCityModel city, int currentLevel, float currentRate)
	{
		var targetLevel = Game.Mst.CityLevels.Find(m => (m.MstCityId == city.MstCity.Id) && (m.Level == currentLevel));

		var pointRange = targetLevel.RangeMax - targetLevel.RangeMin;
		return Mathf.CeilToInt(pointRange * currentRate);
	}

	/// <summary>
	/// Gives the level plus the fraction through it, so a slider's whole numbers mark levels; for
	/// example, level 3 halfway through gives 3.5.
	/// </summary>
	public static float FriendshipSliderPoint(TradeShipCityModel city)
	{
		return city.FriendshipLevel + FriendshipPointRate(city);
	}

	/// <summary>
	/// Divides points by the span and drops the whole part, so a rate of exactly 1 becomes 0. At
	/// the top level it returns 0, which leaves the slider on the level itself.
	/// </summary>
	static float FriendshipPointRate(TradeShipCityModel city)
	{
		if (!city.IsExistNextLevel) { return 0.0f; }

		var point = FriendshipPointCurrent(city);
		var max = FriendshipPointMax(city);
		var _rate = (float)point / max;
		return _rate - Mathf.Floor(_rate);
	}

	/// <summary>
	/// Counts the points earned since the start of the current level, using the city's own level
	/// row rather than a lookup by level number.
	/// </summary>
	public static int FriendshipPointCurrent(TradeShipCityModel city)
	{
		var point = city.FriendshipPoint - city.MstCityLevel.RangeMin;
		return point;
	}

	public static int FriendshipPointMax(TradeShipCityModel city)
	{
		var max = city.MstCityLevel.RangeMax - city.MstCityLevel.RangeMin;
		return max;
	}

	/// <summary>
	/// Gives the same text as the overload above, but from the city's stored level row and without
	/// clamping.
	/// </summary>
	public static string FriendshipPointRateText(TradeShipCityModel city)
	{
		if (!city.IsExistNextLevel) { return "MAX"; }

		var current = FriendshipPointCurrent(city);
		var max = FriendshipPointMax(city);

		return string.Format("{0}/{1}", current, max);
	}

	public static string GetTradeTimeText(int seconds)
	{
		return GameTimeHelper.GetTimeText(seconds, false, true);
	}

	public static string StatusLevel(int level)
	{
		return string.Format("Lv{0}", level);
	}

	/// <summary>
	/// fuel is in minutes and is converted to seconds before formatting.
	/// </summary>
	public static string StatusFuel(int fuel)
	{
		return GameTimeHelper.GetHourMiniteText(fuel * GameTimeHelper.SECONDS_MINUTE, true);
	}

	/// <summary>
	/// Velocity is stored in tenths, so 35 shows as 3.5.
	/// </summary>
	public static string StatusVelocityLabel(int velocity)
	{
		return Localization.Format("TradeShip.TradeShipStatusView.SpeedLabel", velocity / 10.0f);
	}

	/// <summary>
	/// Shown red when durability is too low to sail, and black otherwise. When tags are on, the
	/// slash and maximum are always black.
	/// </summary>
	public static string StatusDurability(TradeShipModel tradeShip, bool colorTag = true)
	{
		var current = tradeShip.CurrentDurability.ToString();
		var max = "/" + tradeShip.MaxDurability;

		if (colorTag) {
			if (!tradeShip.IsVoyagableDurability) {
				current = WarningTag(current);
			}
			else {
				current = NormalTag(current);
			}
			max = NormalTag(max);
		}
		return current + max;
	}

	/// <summary>
	/// Shown red only when a destination is set and the current fuel cannot reach it; with no
	/// destination it stays black.
	/// </summary>
	public static string StatusFuel(TradeShipModel tradeShip, bool colorTag = true)
	{
		var text = GameTimeHelper.GetHourMiniteText(tradeShip.CurrentFuelSeconds, true);
		if (colorTag) {
			if ((tradeShip.DestinationCity != null) && !tradeShip.IsDestinationReachableByCurrentFuel()) {
				text = WarningTag(text);
			}
			else {
				text = NormalTag(text);
			}
		}
		return text;
	}

	public static string StatusMaxFuel(TradeShipModel tradeShip, bool colorTag = true)
	{
		var text = GameTimeHelper.GetHourMiniteText(tradeShip.MaxFuelSeconds, true);
		if (colorTag) {
			text = NormalTag(text);
		}

		return text;
	}

	/// <summary>
	/// Required fuel comes in minutes from the selected route. With no route selected, a localized
	/// message is returned instead of a time.
	/// </summary>
	public static string StatusRequiredFuel(TradeShipModel tradeShip)
	{
		var route = tradeShip.SelectedOceanRoute;
		if (route == null) { return Localization.Get("TradeShip.ChargeFuel.Required.NoDestination"); }

		var seconds = route.RequiredFuel(tradeShip) * GameTimeHelper.SECONDS_MINUTE;
		return GameTimeHelper.GetHourMiniteText(seconds, true);
	}

	/// <summary>
	/// The count is shown red when no avatars are aboard.
	/// </summary>
	public static string AvatarContainerCount(List<TradeShipAvatarContainerModel> avatarContainers)
	{
		var text = Localization.Format("TradeShip.ContainerView.Status.AvatarCount", avatarContainers.Count);

		return avatarContainers.Count > 0 ? NormalTag(text) : WarningTag(text);
	}

	/// <summary>
	/// Tags use a bracketed hex color code closed by [-].
	/// </summary>
	static string NormalTag(string str)
	{
		return "[000000]" + str + "[-]";
	}

    public static string WarningTag(string str)
	{
		return "[ff0000]" + str + "[-]";
	}

	/// <summary>
	/// Only four categories have text, and any other value throws.
	/// </summary>
	public static string UpgradeCategoryToText(UpgradeCategory category)
	{
		switch (category) {
		case UpgradeCategory.Capacity:
			return Localization.Get("TradeShip.UpgradeCategory.CapacityText");
		case UpgradeCategory.Durability:
			return Localization.Get("TradeShip.UpgradeCategory.DurabilityText");
		case UpgradeCategory.Velocity:
			return Localization.Get("TradeShip.UpgradeCategory.VelocityText");
		case UpgradeCategory.Fuel:
			return Localization.Get("TradeShip.UpgradeCategory.FuelText");
		default:
			throw new ArgumentOutOfRangeException("undefined enum, actual : " + (int)category);
		}
	}

    /// <summary>自宅の都市名</summary>
    public static string HomeCityName()
    {
        return Localization.Format("TradeShip.WorldMap.HomeCityName", Game.User.Nickname);
    }

    public static string LocalPrice(TradeShipProductContainerModel container, TradeShipCityModel city)
    {
        if (container.IsUnknownPrice(city)) { return "?"; }
        return container.LocalPrice(city).ToString();
    }

    public static string LocalPrice(Model.MstCityProduct cityProduct, TradeShipCityModel city)
    {
        if (cityProduct.IsUnknown(city)) { return "?"; }
        return cityProduct.LocalPrice.ToString();
    }

    public static string LocalPrices(Model.MstCityProduct cityProduct, TradeShipCityModel city, int amount)
    {
        if (cityProduct.IsUnknown(city)) { return "?"; }
        return (cityProduct.LocalPrice * amount).ToString();
    }

    /// <summary>
    /// コインショップの商品価格計算
    /// </summary>
    public static int CalculateCoinShopPrice(Model.MstCityProduct product)
    {
        // A null product gives a price of 0.
        if (product == null) { return 0; }

        var level = Game.User.TradeShip.CurrentCity.FriendshipLevel;
        if (level <= 0) { return product.LocalPrice; }

        // Each friendship level of the current city takes 10 percent off; for example, a price of
        // 250 at level 3 gives floor(175) = 175. From level 10 the ratio reaches zero or below, so
        // the floor of 1 applies.
        float discountRatioByLevel = 1.0f - 0.1f * level;
        var price = Mathf.FloorToInt(product.LocalPrice * discountRatioByLevel);

        price = Mathf.Max(price, 1);

        return price;
    }

    /// <summary>航海の評価</summary>
    public enum VoyageAppraisal
    {
        /// <summary>完璧</summary>
        Perfect,
        /// <summary>まあ普通</summary>
        Usualy,
        /// <summary>うーん、今ひとつ</summary>
        Bad,
        /// <summary>残念……</summary>
        Worst,
    }

    /// <summary>
    /// A rate of 1 or more is Perfect, 0.8 and up is Usualy, 0.4 and up is Bad, and anything lower
    /// is Worst; for example, 0.79 is Bad.
    /// </summary>
    public static VoyageAppraisal RateToVoyageAppraisal(this float rate)
    {
        if (rate >= 1.0f) { return VoyageAppraisal.Perfect; }
        if (rate >= 0.8f) { return VoyageAppraisal.Usualy; }
        if (rate >= 0.4f) { return VoyageAppraisal.Bad; }
        return VoyageAppraisal.Worst;
    }

    public static string CreateVoyageCompleteText(this VoyageAppraisal appraisal, int random, TradeShipVoyageEventModel voyageEvent)
    {
        // Non-negative random values map to patterns 1-3; for example, 7 gives 7 % 3 + 1 = 2.
        var pattern = random % 3 + 1;
        var isHappening = false;
        // Only a damaging event switches to the Happening key, and that key takes the event name
        // as its argument.
        if (voyageEvent != null) { if (voyageEvent.IsDamageable) { isHappening = true; } }
        var voyageCompleteLocalizeKey = CreateVoyageCompleteLocalizeKey(appraisal, pattern, isHappening);

        if (isHappening) {
            return Localization.Format(voyageCompleteLocalizeKey, voyageEvent.EventName);
        }
        return Localization.Get(voyageCompleteLocalizeKey);
    }

    /// <summary>
    /// Patterns outside 1-3 throw; for example, Bad with pattern 2 and a happening gives
    /// TradeShip.Complete.Bad.Happening.2.
    /// </summary>
    public static string CreateVoyageCompleteLocalizeKey(VoyageAppraisal appraisal, int pattern, bool isHappening = false)
    {
        if (pattern < 1 || 3 < pattern) { throw new ArgumentOutOfRangeException(); }

        var keyFormat = "TradeShip.Complete.{0}{1}.{2}";
        return string.Format(keyFormat, appraisal.ToString(), isHappening ? ".Happening" : string.Empty, pattern);
    }

    /// <summary>航海終了画面のアバター表情</summary>
    public static AnimationRequest ApparaisalToAvatarAnimation(this VoyageAppraisal appraisal)
    {
        switch (appraisal)
        {
        case VoyageAppraisal.Perfect:
            return AnimationRequest.Avatar.Happy();
        case VoyageAppraisal.Usualy:
            return AnimationRequest.Avatar.Idle();
        case VoyageAppraisal.Bad:
            return AnimationRequest.Avatar.Unskillful();
        case VoyageAppraisal.Worst:
            return AnimationRequest.Avatar.Tired();
        default:
            throw new ArgumentOutOfRangeException("invalid enum actual : " + (int)appraisal);
        }
    }

    /// <summary>
    /// Builds a key from the success flag, the choice sign and the event-kind flags, in that order;
    /// retire returns early. Fuel, broken-ship and fair-wind keys take no argument, while the
    /// others get the event name.
    /// </summary>
    public static string GetResultTextForEvent(TradeShipVoyageEventModel voyageEvent)
    {
        string localizeKey = "TradeShip.VoyageEvent.Result";

        // リタイアはめんどくさい
        if (voyageEvent.IsRetire) { return Localization.Get(localizeKey + ".Failure.Retire"); }

        if (voyageEvent.IsSuccess) { localizeKey += ".Success"; }
        else { localizeKey += ".Failure"; }
        if (voyageEvent.IsPositiveSelected) { localizeKey += ".Positive"; }
        else { localizeKey += ".Negative"; }
        if (voyageEvent.IsPirate) { localizeKey += ".Pirate"; }
        if (voyageEvent.IsOutOfFuel) { localizeKey += ".OutOfFuel"; }
        if (voyageEvent.IsBrokenShip) { localizeKey += ".BrokenShip"; }
        if (voyageEvent.IsFairWind) { localizeKey += ".FairWind"; }

        if (voyageEvent.IsBrokenShip || voyageEvent.IsOutOfFuel || voyageEvent.IsFairWind)
        {
            return Localization.Get(localizeKey);
        }
        return Localization.Format(localizeKey, voyageEvent.EventName);
    }

    /// <summary>
    /// Uses the same key scheme as the event text but under VoyageDiary. Auto fuel charge is
    /// checked after retire and before the flags.
    /// </summary>
    public static string GetResultTextForDiary(TradeShipVoyageEventModel voyageEvent)
    {
        string localizeKey = "TradeShip.VoyageDiary";

        // リタイアはめんどくさい
        if (voyageEvent.IsRetire) { return Localization.Get(localizeKey + ".Retire"); }

        // 自動燃料補給
        if (voyageEvent.IsAutoFuelCharge) {
            return Localization.Get(localizeKey + ".AutoFuelCharge");
        }

        if (voyageEvent.IsSuccess) { localizeKey += ".Success"; }
        else { localizeKey += ".Failure"; }
        if (voyageEvent.IsPositiveSelected) { localizeKey += ".Positive"; }
        else { localizeKey += ".Negative"; }
        if (voyageEvent.IsPirate) { localizeKey += ".Pirate"; }
        if (voyageEvent.IsOutOfFuel) { localizeKey += ".OutOfFuel"; }
        if (voyageEvent.IsBrokenShip) { localizeKey += ".BrokenShip"; }
        if (voyageEvent.IsFairWind) { localizeKey += ".FairWind"; }

        if (voyageEvent.IsBrokenShip || voyageEvent.IsOutOfFuel || voyageEvent.IsFairWind)
        {
            return Localization.Get(localizeKey);
        }
        return Localization.Format(localizeKey, voyageEvent.EventName);
    }

    public static string GetVoyageSkillResultTextForDiary(TradeShipVoyageEventModel voyageEvent)
    {
        if(voyageEvent.IsSuccess){ return Localization.Get("TradeShip.VoyageDiary.VoyageSkill.Success"); }
        return Localization.Get("TradeShip.VoyageDiary.VoyageSkill.Failure");
    }

    public static string AppraisalToSound(this VoyageAppraisal appraisal)
    {
        switch (appraisal)
        {
        case VoyageAppraisal.Perfect:
            return "jingle_very_good";
        case VoyageAppraisal.Usualy:
            return "jingle_good";
        case VoyageAppraisal.Bad:
            return "jingle_keep_trying";
        case VoyageAppraisal.Worst:
            return "se_trade_retire";
        default:
            throw new ArgumentOutOfRangeException("invalid enum actual : " + (int)appraisal);
        }
    }

    /// <summary>都市強化の評価</summary>
    public enum CityEnhanceAppraisal
    {
        /// <summary>完璧に成功しました</summary>
        AllSuccess,
        /// <summary>また心血を注いでください</summary>
        BigSuccess,
        /// <summary>ちょっと無理しすぎちゃったかな</summary>
        MiddleSuccess,
        /// <summary>あんまり無理させないでくださいな</summary>
        SmallSuccess,
        /// <summary>まだまだ君だね</summary>
        AllFail,
    }

    /// <summary>
    /// An empty list throws; otherwise the share of true entries is rated, so 2 of 3 gives 0.667,
    /// which is BigSuccess.
    /// </summary>
    public static CityEnhanceAppraisal CalcCityEnhanceAppraisal(List<bool> flags)
    {
        if (flags.Count <= 0) { throw new ArgumentException("zero list"); }

        var successCount = flags.Where(f => f).Count();
        var totalCount = flags.Count;

        return CalcCityEnhanceAppraisal(successCount / (float)totalCount);
    }

    public static CityEnhanceAppraisal CalcCityEnhanceAppraisal(float rate)
    {
        // Exact 0 and 1 are checked first, with tolerance. The later bands use thresholds just
        // under one third and two thirds, so 1/3 and 2/3 land in the higher band.
        if (Mathf.Approximately(rate, 0.0f)) { return CityEnhanceAppraisal.AllFail; }
        if (Mathf.Approximately(rate, 1.0f)) { return CityEnhanceAppraisal.AllSuccess; }
        if (rate >= 0.666666f) { return CityEnhanceAppraisal.BigSuccess; }
        if (rate >= 0.333333f) { return CityEnhanceAppraisal.MiddleSuccess; }
        return CityEnhanceAppraisal.SmallSuccess;
    }

    /// <summary>都市強化のアバター表情</summary>
    public static AnimationRequest ApparaisalToAvatarAnimation(CityEnhanceAppraisal appraisal)
    {
        switch (appraisal)
        {
        case CityEnhanceAppraisal.AllSuccess:
            return AnimationRequest.Avatar.Happy();
        case CityEnhanceAppraisal.BigSuccess:
            return AnimationRequest.Avatar.Idle();
        case CityEnhanceAppraisal.MiddleSuccess:
            return AnimationRequest.Avatar.Unskillful();
        case CityEnhanceAppraisal.SmallSuccess:
            return AnimationRequest.Avatar.VeryUnskillful();
        case CityEnhanceAppraisal.AllFail:
            return AnimationRequest.Avatar.Tired();
        default:
            throw new ArgumentOutOfRangeException("invalid enum actual : " + (int)appraisal);
        }
    }

    /// <summary>
    /// The key suffix is the enum member name.
    /// </summary>
    public static string ApparaisalToText(CityEnhanceAppraisal appraisal)
    {
        var localizeKey = "TradeShip.CityEnhance.Avatar.Message." + appraisal.ToString();
        return Localization.Get(localizeKey);
    }

    /// <summary>
    /// Every success level shares one sound.
    /// </summary>
    public static string AppraisalToSound(CityEnhanceAppraisal appraisal)
    {
        switch (appraisal)
        {
        case CityEnhanceAppraisal.AllSuccess:
        case CityEnhanceAppraisal.BigSuccess:
        case CityEnhanceAppraisal.MiddleSuccess:
        case CityEnhanceAppraisal.SmallSuccess:
            return "se_trade_improve_success";
        case CityEnhanceAppraisal.AllFail:
            return "se_trade_improve_fail";
        default:
            throw new ArgumentOutOfRangeException("invalid enum actual : " + (int)appraisal);
        }
    }

    /// <summary>
    /// None shows a dash instead of doing a lookup.
    /// </summary>
    public static string EnhanceCategoryToText(MstEnhanceCategory category)
    {
        if (category == MstEnhanceCategory.None) { return "-"; }

        var localizeKey = "TradeShip.CityEnhance.Category." + category.ToString();
        return Localization.Get(localizeKey);
    }

    public static string EnhanceGroupToText(TradeShipCityModel city)
    {
        return EnhanceGroupToText(city.MstCity.EnhanceGroup);
    }

    public static string EnhanceGroupToText(CityEnhanceGroup group)
    {
        var localizeKey = "TradeShip.CityEnhance.Group." + group.ToString();
        return Localization.Get(localizeKey);
    }

    /// <summary>
    /// When the voyage is finished but its reward is unclaimed, this opens an OK dialog whose
    /// handler navigates back, and returns true so the caller can stop. Otherwise it returns false
    /// with no dialog.
    /// </summary>
    public static bool CheckArrived(NavigationUI navigationIU)
    {
        var tradeShip = Game.User.TradeShip;
        if (tradeShip.Voyage.IsCompleted && !tradeShip.Voyage.IsRewardReceived) {
            var confirm = TradeConfirm.GenerateOK(Localization.Get("TradeShip.Arrived.Message"));
            confirm.onOK = _ => {
                navigationIU.navigation.Back(true);
            };

            return true;
        }
        return false;
    }

    /// <summary>
    /// ドレスコードを満たしているかどうか
    /// 満たしてない場合は、アバターウィンドウを開いてfalseを返す
    /// </summary>
    public static bool CheckDressCode(TradeShipCityModel currentCity)
    {
        // The message shows the city's required dress code next to the current one.
        if (Game.User.TradeShip.IsMetDressCode(currentCity.MstCity)) { return true; }

        var avatarComment = Localization.Get("TradeShip.CityMenu.NotEnough.DressCode.AvatarComment");
        var text = Localization.Format("TradeShip.CityMenu.NotEnough.DressCode", currentCity.MstCity.DressCode, Game.User.TradeShip.CurrentDressCode);

        TradeConfirm.GenerateAvatarCommentWindow(avatarComment, text, AnimationRequest.Avatar.Tired());

        return false;
    }

    /// <summary>
    /// Picks a tip that stays fixed for each voyage and day by hashing a seed with MD5 and reading
    /// its first four bytes as a number. The tip count is the number of localization keys with the
    /// DiaryTips prefix.
    /// </summary>
    public static string DiaryTipsAtDay(TradeShipVoyageModel voyage, int day)
    {
        var randomNumber = 0;
        var diaryTipsCount = Localization.dictionary.Keys.Where(s => s.StartsWith("TradeShip.DiaryTips")).Count();
        using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider()) {
            // 1日ごとに固定しないといけないので
            int keySeed = voyage.Id * day + ( voyage.Id + day );

            // For voyage 5 on day 2, the seed is 5*2 + (5+2) = 17, and the same pair always gives
            // the same tip.
            var bytes = System.BitConverter.GetBytes(keySeed);
            var md5Bytes = md5.ComputeHash(bytes);
            randomNumber = System.BitConverter.ToInt32(md5Bytes, 0);
            randomNumber = Mathf.Abs(randomNumber);
        }
        // Tip keys are numbered from 1, so the index runs from 1 to the count.
        var tipsIndex = (randomNumber % diaryTipsCount) + 1;
        return Localization.Get("TradeShip.DiaryTips" + tipsIndex);
    }

    /// <summary>
    /// The key ends in the band's numeric value; for example, 45 gives Middle, whose value is 2.
    /// </summary>
    public static string PirateEscapeProbabilityText(float probability)
    {
        var probabilityType = (int)CalcPirateEscapeProbability(probability);
        var text = "TradeShip.PirateTips.Escape" + probabilityType;
        return Localization.Get(text);
    }

    /// <summary>
    /// For example, 0.5 gives High, whose value is 3, so the key ends in Strength3.
    /// </summary>
    public static string PirateStrengthText(float strength)
    {
        var strengthType = (int)CalcPirateStrength(strength);
        var text = "TradeShip.PirateTips.Strength" + strengthType;
        return Localization.Get(text);
    }
}
