/*
 * Holds one city party's state: the trade ship id, the avatar currently chosen, the avatars that
 * already took part and when it expires. It also decides whether an avatar may join. Eligibility
 * and the remaining-slot check both read the player's current city through Game.User.TradeShip, so
 * they only make sense while a ship is docked there.
 */
using System.Collections.Generic;
using Data;
using UniPromise;

public class CityPartyModel {
	public enum AvatarState {
		Married,
		AgeOverLimit,
		AgeNotReach,
		Participated,
		DressCodeNotEnough,
		None
	}

	CityParty data;

	public CityPartyModel(CityParty data) { Update(data); }
	/// <summary>
	/// Builds an empty party whose participant list is non-null and empty.
	/// </summary>
	public CityPartyModel() {
		data = new CityParty();
		CreateOrClearParticipatedAvatars();
	}

	public int TradeShipId { get { return data.tradeShipId; } }
	public int? CurrentAvatarId { get { return data.currentAvatarId; } }
	public List<int> ParticipatedAvatarIds { get { return data.participatedAvatarIds; } }
	public GameTime? ExpiresAt { get { return data.expiresAt; } }
	
	/// <summary>
	/// True while the current city's friendship level is larger than the number of participants; a
	/// null list counts as zero, so level 3 with 2 participants gives true.
	/// </summary>
	public bool IsParticipated {
		get {
			var participateCount = ParticipatedAvatarIds != null ? ParticipatedAvatarIds.Count : 0;
			var currentCity = Game.User.TradeShip.CurrentCity;
			return currentCity.FriendshipLevel - participateCount > 0;
		}
	}

	/// <summary>
	/// Replaces the backing data wholesale and does no clearing or null checks.
	/// </summary>
	public void Update(CityParty data) {
		this.data = data;
	}

	public void ClearCurrentAvatarId() { data.currentAvatarId = null; }
	public void UpdateExpiresAt(GameTime? expiresAt) { data.expiresAt = expiresAt; }

	public void CreateOrClearParticipatedAvatars() {
		if (data.participatedAvatarIds != null) {
			data.participatedAvatarIds.Clear();
		}
		else {
			data.participatedAvatarIds = new List<int>();
		}
	}

	/// <summary>
	/// The checks run in a fixed order and the first match wins, so a married avatar aged 50
	/// reports Married. Only ages 18 to 45 get past the age checks.
	/// </summary>
	public AvatarState GetAvatarState(AvatarModel avatar) {
		if (avatar.IsMarried) {
			return AvatarState.Married;
		}
		if (avatar.Age >= 46) {
			return AvatarState.AgeOverLimit;
		}
		if (avatar.Age < 18) {
			return AvatarState.AgeNotReach;
		}
		if (ParticipatedAvatarIds != null && ParticipatedAvatarIds.Exists(id => id == avatar.id)) {
			return AvatarState.Participated;
		}
		if (Game.User.TradeShip.CurrentCity.MstCity.DressCode > avatar.costume.Mst.Rarity) {
			return AvatarState.DressCodeNotEnough;
		}
		return AvatarState.None;
	}
}
