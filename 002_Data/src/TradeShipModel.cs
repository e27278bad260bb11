/*
 * Wraps the server's trade ship data in one model that the game and UI query. UpdateTradeShip
 * hands each part of the data to its own update method and then resolves the current city by
 * master id, so parts missing from a partial payload are either kept, cleared or reset. Most state
 * values have two sources: while voyaging they are rebuilt from the voyage's starting values plus
 * the accumulated diffs (and fuel burned by progress), and otherwise they are read from the status
 * model. Upgrade and grade checks compare the status levels with master rows for the next level or
 * grade.
 */
using System.Collections.Generic;
using UniLinq;
using Model;
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Tugume用交易船Model.
/// </summary>
public class TradeShipModel
{

	//---- 内部状態

	//uiや開発ツールから変更されるため非公開に
	private UserModel currentUser;

	//現状データのキャッシュ
	private TradeShipStatusModel status;
	/// <summary>
	/// Built in the constructor after the first UpdateTradeShip, and read by AvailableOceanRoutes
	/// for the tutorial route restriction.
	/// </summary>
	private TradeShipTutorialStatus tutorialStatus;
	/// <summary>
	/// Re-resolved at the end of every UpdateTradeShip; it is null when Cities has no entry for the
	/// status's current master city.
	/// </summary>
	private TradeShipCityModel currentCity;
	/// <summary>
	/// Never null after an update, because missing party data yields an empty CityPartyModel
	/// instead.
	/// </summary>
	private CityPartyModel currentCityParty;

	//コンテナー群
	private List<TradeShipAvatarContainerModel> avatarContainers     = new List<TradeShipAvatarContainerModel>();
	/// <summary>
	/// Cleared and refilled in place on update, while avatarContainers is replaced by a new list,
	/// so a list obtained earlier from AvatarContainers is not updated.
	/// </summary>
	private List<TradeShipProductContainerModel> productContainers   = new List<TradeShipProductContainerModel>();

	//港
	private List<TradeShipCityModel> tradeShipCities                 = new List<TradeShipCityModel>();

	//市へのオーダー
	private ReactiveProperty<TradeShipCityOrderModel> cityOrder = new ReactiveProperty<TradeShipCityOrderModel>();

	//--------------------------------- コンストラクタ

	public TradeShipModel(UserModel user, Data.TradeShip data)
	{
		// The user is kept for item counts and avatar lookups.
		this.currentUser = user;
		// Must run before the tutorial status is built so that status is already filled;
		// UpdateStatus throws when the status data is missing.
		this.UpdateTradeShip(data);
		// The same status instance is updated in place later, so the tutorial status keeps seeing
		// current values.
		this.tutorialStatus = new TradeShipTutorialStatus(this, status);
	}


	//--------------------------------- インターフェース

	//目的都市Master
	public MstCity DestinationCity {
		// Status is non-null once construction succeeds, so status-backed properties can be read
		// without checks.
		get { return this.status.DestinationCity; }
	}

	//滞在都市
	public TradeShipCityModel CurrentCity {
		get {
			return currentCity;
		}
	}

	/// <summary>
	/// 速度（分単位).
	/// </summary>
	public double SpeedPerMinute { get { return this.status.SpeedPerMinute; } }

	//燃料の最大値
	public int MaxFuel { get { return status.MaxFuel; } }

	//燃料の最大値 秒換算
	public int MaxFuelSeconds { get { return status.MaxFuel * GameTimeHelper.SECONDS_MINUTE; } }

	//耐久の最大値
	public int MaxDurability { get { return status.MaxDurability; } }

	/// <summary>
	/// 航行中.
	/// </summary>
	public bool IsVoyaging { get { return status.IsVoyaging; } }

	/// <summary>
	/// 港にいるかどうか.
	/// </summary>
	public bool IsHome { get { return status.IsHome; } }

	/// <summary>
	/// 滞在中かどうか
	/// </summary>
	public bool IsCity { get { return status.IsCity; } }

	/// <summary>
	/// チュートリアル進捗情報
	/// </summary>
	public TradeShipTutorialStatus Tutorial { get { return tutorialStatus; } }

	/// <summary>
	/// アバターコンテナー群
	/// </summary>
	public List<TradeShipAvatarContainerModel> AvatarContainers { get { return avatarContainers; } }

	/// <summary>
	/// コンテナー総数
	/// </summary>
	public int ContainerCount { get { return avatarContainers.Count + this.ProductContainers.Count; } }

	/// <summary>
	/// 空きコンテナー数
	/// </summary>
	public int EmptyContainerCount { get { return this.ContainerCapacity - this.ContainerCount; } }

	/// <summary>
	/// コンテナー（荷物）の最大値
	/// </summary>
	public int ContainerCapacity { get { return this.status.ContainerCapacity; } }

	/// <summary>
	/// 航海
	/// </summary>
	public TradeShipVoyageModel Voyage { get; private set; }

	/// <summary>
	/// 訪問済みの都市群
	/// </summary>
	public List<TradeShipCityModel> Cities { get { return tradeShipCities; } }

	/// <summary>
	/// 修復
	/// </summary>
	public TradeShipRepairModel Repair { get; private set; }

	/// <summary>
	/// 修復中.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsRepairing { get { return this.Repair.IsRepairing; } }

	/// <summary>
	/// 修復完了待ち.
	/// </summary>
	public bool IsRepairCompleteReady { get { return this.Repair.IsCompleteReady; } }

	/// <summary>
	/// 修復開始可能.
	/// </summary>
	public bool CanBeginReapir {
		// Repair cannot start while a repair is running or while durability is already at or above
		// the maximum.
		get { return !this.IsRepairing.Value && !this.IsFullDurability; }
	}

	/// <summary>
	/// 帰還状態.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsRetiring { get { return this.Voyage.IsRetiring; } }

	/// <summary>
	/// ユーザーから帰還が可能かどうか.
	/// </summary>
	public bool IsUserRetirable {
		// Retiring from home makes no sense, so this is checked first.
		get {
			if (this.IsHome) {
				return false;
			}
			else if (this.IsRetiring.Value) {
				// A retirement already in progress cannot be requested again.
				return false;
			}
			// 完了済みかつ受け取り前
			else if (this.Voyage.IsCompleted && !this.Voyage.IsRewardReceived) {
				// A finished voyage whose reward is still unclaimed blocks retirement; any other
				// state allows it.
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 市オーダー
	/// </summary>
	public IReadOnlyReactiveProperty<TradeShipCityOrderModel> CityOrder { get { return this.cityOrder; }}

	/// <summary>
	/// 市訪問状態
	/// </summary>
	public CityPartyModel CurrentCityParty {
		// An empty CityPartyModel here means no city visit is in progress.
		get { return this.currentCityParty; }
	}

	/// <summary>
	/// 交易船のなまえ.
	/// </summary>
	public string Name {
		get { return status.Name; }
	}

	/// <summary>
	/// 交易船の等級
	/// </summary>
	public int Grade {
		get { return status.Grade; }
	}

	/// <summary>
	/// 積載量レベル
	/// </summary>
	public int CapacityLevel {
		get { return status.CapacityLevel; }
	}

	/// <summary>
	/// 燃費レベル
	/// </summary>
	public int FuelLevel {
		get { return status.FuelLevel; }
	}

	/// <summary>
	/// 移動速度レベル
	/// </summary>
	public int VelocityLevel {
		get { return status.VelocityLevel; }
	}

	/// <summary>
	/// 耐久低下抑制レベル
	/// </summary>
	public int DurabilityLevel {
		get { return status.DurabilityLevel; }
	}

	/// <summary>
	/// Master上の現在等級情報.
	/// </summary>
	public MstTradeShipGrade MstTradeShipGrade {
		// Looks the grade row up in master data by the status grade.
		get { return MstTradeShipGrade.GetTradeShipGrade(this.Grade); }
	}

	/// <summary>
	/// 次等級.
	/// </summary>
	public MstTradeShipGrade MstTradeShipGradeNext {
		// Returns null when the current grade is the last one, which IsExistNextGrade relies on.
		get { return MstTradeShipGrade.GetTradeShipGrade(this.Grade + 1); }
	}

	/// <summary>
	/// 次等級が存在しているかどうか.
	/// </summary>
	public bool IsExistNextGrade {
		get { return this.MstTradeShipGradeNext != null; }
	}

	/// <summary>
	/// 次等級に上げるのに必要な積載量レベル
	/// </summary>
	public int RequireNextCapacityLevel {
		// This and the next three Require properties read the next grade without a null check, so
		// callers confirm IsExistNextGrade first; the IsMet properties inherit the same
		// precondition.
		get { return MstTradeShipGradeNext.RequireCapacityLevel; }
	}

	/// <summary>
	/// 次等級に上げるのに必要な燃費レベル
	/// </summary>
	public int RequireNextFuelLevel {
		get { return MstTradeShipGradeNext.RequireFuelLevel; }
	}

	/// <summary>
	/// 次等級に上げるのに必要な移動速度レベル
	/// </summary>
	public int RequireNextVelocityLevel {
		get { return MstTradeShipGradeNext.RequireVelocityLevel; }
	}

	/// <summary>
	/// 次等級に上げるのに必要な耐久低下抑制レベル
	/// </summary>
	public int RequireNextDurabilityLevel {
		get { return MstTradeShipGradeNext.RequireDurabilityLevel; }
	}

	/// <summary>
	/// 積載量レベルが次等級の要求値を満たしているかどうか.
	/// </summary>
	public bool IsMetCapacityLevel {
		// Met when the level equals or exceeds the requirement, e.g. level 5 against a requirement
		// of 5 is met.
		get { return status.CapacityLevel >= RequireNextCapacityLevel; }
	}

	/// <summary>
	/// 燃費レベルが次等級の要求値を満たしているかどうか.
	/// </summary>
	public bool IsMetFuelLevel {
		get { return status.FuelLevel >= RequireNextFuelLevel; }
	}

	/// <summary>
	/// 移動速度レベルが次等級の要求値を満たしているかどうか.
	/// </summary>
	public bool IsMetVelocityLevel {
		get { return status.VelocityLevel >= RequireNextVelocityLevel; }
	}

	/// <summary>
	/// 耐久低下抑制レベルが次等級の要求値を満たしているかどうか.
	/// </summary>
	public bool IsMetDurabilityLevel {
		get { return status.DurabilityLevel >= RequireNextDurabilityLevel; }
	}

	/// <summary>
	/// ホーム
	/// </summary>
	public TradeShipCityModel HomeCity {
		// Returns null if the home city is not among the visited cities.
		get { return Cities.Find(c=>c.MstCity.IsHome); }
	}


	//修復に割り当てられているアバターの数
	public int repairAssignAvatarCount {
		get{
			// No repair model means no avatars are assigned to repair.
			if(this.Repair == null){
				return 0;
			} else {
				return this.Repair.RepairAvatars.Count();
			}
		}
	}

	//--------------------------------- メソッド

	/// <summary>
	/// アップグレードに必要な素材アイテムが揃っているかどうか.
	/// </summary>
	public bool IsEnoughMaterialForUpgrade(UpgradeCategory category)
	{
		// Throws NullReferenceException if no next upgrade exists, so IsExistNextUpgrade is
		// checked first.
		var next = NextMstTradeShipUpgrade(category);
		var count = 0;
		// Counts how many required materials the user owns in sufficient amount; e.g. three
		// materials with enough of only two gives count 2.
		foreach (var pair in next.GenerateMaterialItems()) {
			var mine = currentUser.Items.AmountOfItem(pair.Key.Id);
			var need = pair.Value;
			if (mine >= need) {
				count++;
			}
		}
		// True only when every material is satisfied: with count 2 against 3 entries this is
		// false, and an empty material list gives 0 == 0, which is true.
		return count == next.GenerateMaterialItems().Count;
	}

	/// <summary>
	/// カテゴリの現在レベル
	/// </summary>
	public int UpgradeLevel(UpgradeCategory category)
	{
		switch (category) {
		case UpgradeCategory.Capacity:
			return CapacityLevel;
		case UpgradeCategory.Durability:
			return DurabilityLevel;
		case UpgradeCategory.Velocity:
			return VelocityLevel;
		case UpgradeCategory.Fuel:
			return FuelLevel;
		default:
			// Any category outside the four handled ones throws, and so does every method that
			// calls this one.
			throw new ArgumentOutOfRangeException("Undefined UpgradeCategory actual : " + (int)category);
		}
	}

	/// <summary>
	/// 現在レベルの次にアップグレードが存在するかどうか.
	/// </summary>
	public bool IsExistNextUpgrade(UpgradeCategory category)
	{
		return NextMstTradeShipUpgrade(category) != null;
	}

	/// <summary>
	/// カテゴリの次のMaster値
	/// </summary>
	public MstTradeShipUpgrade NextMstTradeShipUpgrade(UpgradeCategory category)
	{
		// The next upgrade is one level above the current one, e.g. capacity level 3 looks up
		// level 4; the lookup result is null when master data has no such row.
		var level = UpgradeLevel(category) + 1;
		return MstTradeShipUpgrade.FindByCategoryAndLevel(category, level);
	}

	/// <summary>
	/// 交易船の状態を更新.
	/// </summary>
	public void UpdateTradeShip(Data.TradeShip data)
	{
		// The container lists are rebuilt first; a null list keeps the previous containers.
		UpdateAvatarContainers(data.avatarContainers);
		UpdateProductContainers(data.productContainers);
		// Status must be updated before the current city is resolved at the end, and it throws on
		// null data.
		UpdateStatus(data.tradeShipStatus);
		UpdateVoyage(data.tradeShipVoyage);
		// Cities are rebuilt before the Find below so the lookup sees the new list.
		UpdateCities(data.tradeShipCities);
		UpdateRepair(data.tradeShipRepair);
		// A null order clears CityOrder, which notifies its subscribers.
		UpdateCityOrder(data.tradeShipCityOrder);
		UpdateCityParty(data.currentCityParty);

		// Matches by master id, so a city missing from the list leaves CurrentCity null.
		this.currentCity = this.Cities.Find(city => city.MstCity.Id == this.status.CurrentMstCity.Id);
	}

	/// <summary>
	/// アバターコンテナー群を更新.
	/// </summary>
	public void UpdateAvatarContainers(List<Data.TradeShipAvatarContainer> containers)
	{
		// Null means the payload omitted the containers, so the previous list is kept.
		if (containers == null) {
			return;
		}

		var models = containers.Select(d => new TradeShipAvatarContainerModel(d));
		this.avatarContainers = new List<TradeShipAvatarContainerModel>(models);
	}

	/// <summary>
	/// アイテムコンテナー群を更新.
	/// </summary>
	public void UpdateProductContainers(List<Data.TradeShipProductContainer> containers)
	{
		if (containers == null) {
			return;
		}

		// Refilling in place keeps the same list object that ProductContainers returns while in
		// port.
		this.productContainers.Clear();
		this.productContainers.AddRange(containers.Select(d => new TradeShipProductContainerModel(d)));
	}

	/// <summary>
	/// ステータスを更新.
	/// </summary>
	/// <exception cref="Exception">status data is null.</exception>
	public void UpdateStatus(Data.TradeShipStatus statusData)
	{
		// Status is the one part that cannot be missing, since most properties read it.
		if (statusData == null) {
			throw new Exception("status data is null.");
		}
		if (this.status == null) {
			this.status = new TradeShipStatusModel(statusData);
		}
		else {
			// Updating in place keeps the instance shared with the tutorial status.
			this.status.Update(statusData);
		}
	}

	/// <summary>
	/// 航行を更新.
	/// </summary>
	public void UpdateVoyage(Data.TradeShipVoyage voyageData)
	{
		if (voyageData == null) {
			// A missing voyage resets Voyage to the shared default model, so Voyage is never null
			// after this method.
			this.Voyage = TradeShipVoyageModel.Default;
			return;
		}

		if (this.Voyage == null) {
			this.Voyage = new TradeShipVoyageModel(voyageData);
		}
		else {
			this.Voyage.Update(voyageData);
		}
	}

	/// <summary>
	/// 航行を更新 ステイタスも更新.
	/// 航行終了時や帰還完了時に限定.
	/// </summary>
	public void UpdateVoyageBundle(Data.TradeShipVoyageBundle voyageData)
	{
		// Updates voyage and status together; both models must already exist.
		this.Voyage.Update(voyageData.tradeShipVoyage);
		this.status.Update(voyageData.tradeShipStatus);
	}

	/// <summary>
	/// 訪問済みの都市群を更新.
	/// </summary>
	public void UpdateCities(List<Data.TradeShipCity> cities)
	{
		// A null list keeps the current cities; otherwise the list is rebuilt, which also drops
		// cities added by ActivateTradeShipCities.
		if (cities != null) {
			this.Cities.Clear();
			this.Cities.AddRange(cities.Select(d => new TradeShipCityModel(d)));
		}
	}

	/// <summary>
	/// 修復を更新.
	/// </summary>
	public void UpdateRepair(Data.TradeShipRepair repairData)
	{
		// The data is passed on even when null; the first call creates the model, later calls
		// update it.
		if (this.Repair == null) {
			this.Repair = new TradeShipRepairModel(repairData);
		}
		else {
			this.Repair.Update(repairData);
		}
	}

	/// <summary>
	/// 市オーダーを更新.
	/// </summary>
	public void UpdateCityOrder(Data.TradeShipCityOrder cityOrderData)
	{
		if (cityOrderData == null) {
			// Setting null notifies CityOrder subscribers that the order is gone.
			this.cityOrder.Value = null;
			return;
		}

		if (this.cityOrder.Value == null) {
			// A new order is assigned through Value, so subscribers are notified when an order
			// appears.
			this.cityOrder.Value = new TradeShipCityOrderModel(cityOrderData);
		}
		else {
			// Updates the existing model without assigning Value, so subscribers are not notified
			// of content changes.
			this.cityOrder.Value.Update(cityOrderData);
		}
	}

	/// <summary>
	/// 金額を消費する
	/// </summary>
	/// <param name="money">Money.</param>
	public void SpendMoney(int money){
		// Only the status money changes; during a voyage CurrentMoney is computed from voyage
		// values instead.
		this.status.SpendMoney(money);
	}

	/// <summary>
	/// 市訪問状態を更新.
	/// 市訪問中にのみ存在.
	/// </summary>
	public void UpdateCityParty(Data.CityParty cityPartyData)
	{
		if (cityPartyData == null) {
			// Replaces any previous party with an empty one rather than null.
			this.currentCityParty = new CityPartyModel();
			return;
		}

		if (this.currentCityParty == null) {
			this.currentCityParty = new CityPartyModel(cityPartyData);
		}
		else {
			this.currentCityParty.Update(cityPartyData);
		}
	}

	//--------------------------------- 算出プロパティ

	/// <summary>
	/// 燃料切れ判定
	/// </summary>
	public bool IsFuelEmpty {
		get {
			// Zero or negative fuel counts as empty.
			return this.CurrentFuel <= 0;
		}
	}

	/// <summary>
	/// アイテムコンテナー群
	/// </summary>
	public List<TradeShipProductContainerModel> ProductContainers {
		get {
			if(IsVoyaging){
				// During a voyage, containers the voyage marks as lost are hidden; the result is a
				// new list each time.
				var lostContainerIds = this.Voyage.LostContainerIds;
				return this.productContainers
					.Where(container => !lostContainerIds.Contains(container.Id))
					.ToList();
			}
			// In port the internal list itself is returned.
			return productContainers;
		}
	}

	/// <summary>
	/// しもやけ状態のコンテナ群を取得する
	/// </summary>
	/// <returns>The lost container.</returns>
	public List<TradeShipProductContainerModel> GetLostContainers(List<int> lostContainerIds){
		// Filters the full list, including containers that ProductContainers hides while voyaging.
		return this.productContainers
			.Where(container => lostContainerIds.Contains(container.Id))
			.ToList();
	}

	//storageとは別
	/// <summary>
	/// 現在の資金
	/// </summary>
	public int CurrentMoney {
		get {
			if (this.IsVoyaging) {
				// For example, starting money 1000 with diffs totalling -200 gives 800.
				return Voyage.StartedMoney + Voyage.TotalMoneyDiff;
			}
			else {
				return this.status.Money;
			}
		}
	}

	/// <summary>
	/// 指定したイベント時点での資金.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public int MoneyAtEvent(int eventId){
		// Same sum, limited to diffs up to the given event.
		return Voyage.StartedMoney + Voyage.TotalMoneyDiffUntilEvent(eventId);		
	}

	/// <summary>
	/// 現在の燃料
	/// </summary>
	public int CurrentFuel {
		get {
			if (this.IsVoyaging) {
				// Starting fuel plus event diffs minus the route's fuel scaled by progress, e.g.
				// 100 + 10 - 60 × 0.5 = 80.
				float fuel = Voyage.StartedFuel + Voyage.TotalFuelDiff - Voyage.MstOceanRoute.RequiredFuel(this) * Voyage.CurrentProgress;
				float decimalDiff  = fuel -(int)fuel;
				//燃費切れ判定修正

				//割り切れる誤差
				if(Mathf.Abs(decimalDiff) <  0.016666668f){
					fuel = Mathf.Round(fuel);
				}

				//誤差程度の残量は0とする
				if(fuel < 0.016666668f){
					// Any value below the threshold, including negatives, becomes 0, so voyage
					// fuel is never negative.
					fuel = 0;
				}

				// Rounds up, e.g. 42.3 gives 43.
				return Mathf.CeilToInt(fuel);
			}
			else {
				return this.status.Fuel;
			}
		}
	}

	/// <summary>
	/// 現在の燃料 秒換算
	/// </summary>
	public int CurrentFuelSeconds {
		get {
			// Fuel is treated as minutes, matching MaxFuelSeconds.
			return CurrentFuel * GameTimeHelper.SECONDS_MINUTE;
		}
	}

	/// <summary>
	/// 指定したイベント時点での燃料.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public int FuelAtEvent(int eventId){
		// Same formula as CurrentFuel but without its rounding corrections, so the result can be
		// negative or round 80.01 up to 81.
		float fuel = Voyage.StartedFuel + Voyage.TotalFuelDiffUntilEvent(eventId) - Voyage.MstOceanRoute.RequiredFuel(this) * Voyage.ProgressAtEvent(eventId);
		return Mathf.CeilToInt(fuel);
	}


	/// <summary>
	/// 出航時の耐久値に対する現在の耐久値の割合
	/// </summary>
	public float CurrentDurabilityRateByStarted {
		get {
			// With a starting durability of 0 the float division yields infinity or NaN instead of
			// throwing.
			float percent = (float)this.CurrentDurability/(float)(this.Voyage.StartedDurability);
			return percent;
		}
	}

	/// <summary>
	/// 現在の耐久値.
	/// </summary>
	public int CurrentDurability {
		get {
			if (this.IsVoyaging) {
				// Starting durability plus the total diff, e.g. 90 + (-15) = 75.
				int durability = Voyage.StartedDurability + Voyage.TotalDurabilityDiff;
				return durability;
			}
			else {
				return this.status.Durability;
			}
		}
	}

	/// <summary>
	/// 指定したイベント時点での耐久値.
	/// </summary>
	public int DurabilityAtEvent(int eventId){
		return Voyage.StartedDurability + Voyage.TotalDurabilityDiffUntilEvent(eventId);	
	}


	/// <summary>
	/// 損傷判定
	/// </summary>
	public bool IsBroken {
		get {
			// Only exactly zero counts as broken.
			return this.CurrentDurability == 0;
		}
	}

	/// <summary>
	/// 航海可能な状態（修復不要な状態）かどうか
	/// </summary>
	public bool IsVoyagableDurability {
		get {
			if (IsHome) {
				if (IsVoyaging) {
					return false;
				}
				// At home the ship needs at least 80% of maximum durability, truncated: a maximum
				// of 125 requires 100, and a maximum of 99 requires 79.
				return this.CurrentDurability >= (int)(this.MaxDurability * 0.8);
			}
			else {
				// Away from home durability never blocks the voyage.
				return true;
			}
		}
	}

	/// <summary>
	/// 完全修復済みかどうか
	/// </summary>
	public bool IsFullDurability {
		get {
			return this.CurrentDurability >= this.MaxDurability;
		}
	}

	/// <summary>
	/// Containers
	/// </summary>
	public List<TradeShipContainerModel> Containers {
		get{
			// Avatar containers come first, followed by product containers, with lost ones
			// excluded while voyaging.
			var containers = new List<TradeShipContainerModel>(AvatarContainers.Select(m=>(TradeShipContainerModel)m));
			containers.AddRange(ProductContainers.Select(m=>(TradeShipContainerModel)m));
			return containers;
		}
	}

	/// <summary>
	/// ユーザーが選んで存在すれば
	/// </summary>
	public MstOceanRoute SelectedOceanRoute {
		get{
			// No destination chosen means no selected route.
			if (this.DestinationCity == null) {
				return null;
			}
			// Picks the first available route running from the current master city to the
			// destination.
			return AvailableOceanRoutes.Find(route => route.ToMstCity == this.status.DestinationCity &&  
				route.FromMstCity == this.status.CurrentMstCity); 
		}
	}


	/// <summary>
	/// 現在の燃料で目的地に到達できるかどうか
	/// </summary>
	public bool IsDestinationReachableByCurrentFuel(){
		var route = this.SelectedOceanRoute;
		// Without a selected route the destination counts as unreachable.
		if (route == null) {
			return false;
		}

		return route.RequiredFuel(this) <= this.CurrentFuel;
	}
	/// <summary>
	/// 乗務員 AvatarContainerの中から探索
	/// </summary>
	public AvatarModel CaptainAvatar {
		get {
			// When CaptainAvatarId is null no id compares equal, so the result is null.
			return this.currentUser.Avatars.Find(avatar => avatar.id == this.CaptainAvatarId);
		}
	}

	/// <summary>
	/// 乗務員のアバターid
	/// </summary>
	public int? CaptainAvatarId {
		get {
			// Uses the first container flagged as captain.
			var container = this.AvatarContainers.Find(c => c.IsCaptain);
			return (container == null)? (int?)null : container.AvatarId;
		}
	}

	/// <summary>
	/// ユーザーが遷移可能な都市ルート群
	/// </summary>
	public List<MstOceanRoute> AvailableOceanRoutes {
		get {
			//ユーザーが通行可能な海路
			var routes = new List<MstOceanRoute>();

			// For each visited city, collects ocean routes unlocked by friendship activations
			// whose required level the city's friendship level reaches; the same route can appear
			// more than once.
			foreach (var city in this.tradeShipCities) {
				var vails = Game.Mst.CityFriendshipActivations
					.Where(m => m.IsOceanRoute)
					.Where(m => m.MstCity == city.MstCity)
					.Where(m => m.RequiredLevel <= city.FriendshipLevel);
				routes.AddRange(vails.Select(a => a.MstOceanRoute).ToList());
			}


			//チュートリアルでの縛り 現状帰還とヒルマイン以外への航路なし
			if(this.tutorialStatus.RestrictOceanRouteToHilminer) {
				routes = routes
					.Where(r=>(r.FromMstCity.IsHome && r.ToMstCity.IsHilminer) || 
					          (r.FromMstCity.IsHilminer && r.ToMstCity.IsHome)).ToList();
			}

			return routes;
		}
	}

	/// <summary>
	/// ユーザーが遷移可能な都市群
	/// </summary>
	public List<MstCity> AvailableCities {
		get {
			var routes = this.AvailableOceanRoutes;
			// Deduplicates destinations collected from several routes.
			return routes.Select(r => r.ToMstCity).Distinct().ToList();
		}
	}

	/// <summary>
	/// 選択可能かどうか
	/// </summary>
	public bool IsAvailableCityAsNextDistination(MstCity mstCity) {
		//現在の都市
		if (mstCity == this.CurrentCity.MstCity) {
			// The current city is never a valid next destination; CurrentCity must be resolved
			// here.
			return false;
		}

		//遷移可能かどうか
		return AvailableOceanRoutes.Exists(r => r.FromMstCity == this.currentCity.MstCity && r.ToMstCity == mstCity);
	}

	/// <summary>
	/// 都市の配列を設定する.
	/// </summary>
	public void ActivateTradeShipCities(List<TradeShipCityModel> activateCities) {
		// Nothing is added while the current city is unresolved.
		if (CurrentCity == null) {
			return;
		}

		activateCities.ForEach(activateCity =>{
			// Adds only cities whose master id is not already present, so duplicates are skipped.
			if (!Cities.Exists(city => city.MstCity.Id == activateCity.MstCity.Id)) {
				Cities.Add(activateCity);
			}
		});
	}

	//--------------------------------- アバター絡みの算出プロパティ

	/// <summary>
	/// 雑談スキルのトータル
	/// </summary>
	public int TotalTalkingSkill {
		get {
			// Every avatar container must have its avatar loaded, or the sum throws.
			return AvatarContainers.Sum(m=>m.Avatar.skill.TalkingLevel);
		}
	}

	/// <summary>
	/// 船舶操縦課のトータル
	/// </summary>
	public int TotalVoyagingSkill {
		get {
			return AvatarContainers.Sum(m=>m.Avatar.skill.VoyagingLevel);
		}
	}

	/// <summary>
	/// ヴァイタリティのトータル
	/// </summary>
	public int TotalVitality {
		get {
			return AvatarContainers.Sum(m=>m.Avatar.ability.vitality);
		}
	}

	/// <summary>
	/// インテリジェンスのトータル
	/// </summary>
	public int TotalIntelligence {
		get {
			return AvatarContainers.Sum(m=>m.Avatar.ability.intelligence);
		}
	}

	/// <summary>
	/// チャームのトータル
	/// </summary>
	public int TotalCharm {
		get {
			return AvatarContainers.Sum(m=>m.Avatar.ability.charm);
		}
	}

	/// <summary>
	/// ドレスコードの決定
	/// 交易船に乗っている冒険者の平均レアリティを使用する(小数点以下切り捨て)
	/// </summary>
	public int CurrentDressCode {
		get {
			//冒険者が乗っていない状態になることはないが、
			//もしなったら正常な状態に戻す
			if (avatarContainers.Count == 0) {
				// Average throws on an empty sequence, so no crew yields dress code 0.
				return 0;
			}

			//平均値は小数点があるので切り捨て
			float average = (float)AvatarContainers.Select(c => c.Avatar.costume.Mst.Rarity).Average();
			// Rounds down, e.g. rarities 3, 4 and 4 average 3.67 and give 3.
			int dressCode = (int)Mathf.Floor(average);
			return dressCode;
		}
	}

	/// <summary>
	/// ドレスコードを満たしているかどうか.
	/// </summary>
	public bool IsMetDressCode(MstCity mstCity = null)
	{
		if (mstCity != null) {
			// An explicit city is compared against; otherwise the current city is used, which must
			// be resolved.
			return mstCity.DressCode <= this.CurrentDressCode;
		}
		return this.CurrentCity.MstCity.DressCode <= this.CurrentDressCode;
	}

	//--------------------------------- 都市の市場で生成される商品アイテム絡み

	/// <summary>
	/// コンテナーに積まれている指定アイテムの数
	/// </summary>
	public int CountInContainer (MstItem item) {
		// Counts containers, not item quantities, and skips lost containers while voyaging.
		var count = ProductContainers
			.Where(pc=> pc.IsItem)
			.Where(pc => pc.MstItem == item)
			.Count();
		return count;
	}

	//--------------------------------- 新都市活性の方法

	/// <summary>
	/// 遷移可能な都市に新都市が含まれているかどうか
	/// </summary>
	/// <value>The exists newly cities.</value>
	public bool IsExistsNewlyCities {
		get {
			// A city is new when master data marks it for activation but it has not been activated
			// yet.
			return Cities.Exists (city => city.IsActivated == false && city.MstCity.Activation == true);
		}
	}


	//--------------------------------- Enum

	/// <summary>
	/// 船の現在地（海上と港）
	/// </summary>
	public enum Location {
		InHarbor, //停泊中
		InOcean, //海上
	}
}
