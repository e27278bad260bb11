/*
 * Extends UserModel for another player and adds how that player relates to the current user. The
 * friend and bookmark flags read the relationship record kept at construction, and the bookmark
 * API calls use this user's Id.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using UniRx;
using UniRx.Triggers;

public class NeighborUserModel : UserModel
{
	Data.UserRelationship relationshipData;

    public NeighborUserModel (Data.NeighborUser data, Model.Mst mst) : base (data, mst)
    {
        relationshipData = data.relationship;
		Facilities = data.facilities;
		Avatars = data.avatars;
		Proposals = new ProposalCollection(data.proposals);
        StoredFacilities = new StoredFacilityCollection(); // NOTE: 他者にはストック施設情報を渡さない = 常に空
		KioskProductExist = data.kioskProductExist;
    }

	public bool KioskProductExist { get; private set; }
	public bool IsRealFriend { get { return relationshipData.isRealFriend; } }

	public bool IsGameFriend { get { return relationshipData.isGameFriend; } }

	public bool IsRelation { get { return relationshipData.isRelation; } }

	/// <summary>
	/// The setters write straight into the relationship record. CreateBookmark and RemoveBookmark
	/// do not change these values.
	/// </summary>
	public bool IsBookmark { get { return relationshipData.isBookmark; } set { relationshipData.isBookmark = value; } }

	public int BookmarkCount { get { return relationshipData.bookmarkCount; } set { relationshipData.bookmarkCount = value; } }

	public bool IsFriend
	{
		get { return IsRealFriend || IsGameFriend; }
	}

	public bool IsBothFriend {
		get { return IsRealFriend && IsGameFriend; }
	}

	public override UserProfileModel AsPlayer()
	{
		// Passes both friendship flags to the base overload so the profile reflects this
		// relationship.
		return AsPlayer (IsRealFriend, IsGameFriend);
	}

	public static UniPromise.Promise<UserProfileModel> PlayerInfo(int userId)
	{
		return Api.NeighborApi.PlayerInfo (userId).Select (d => new UserProfileModel (d));
	}

	public UniPromise.Promise<FriendModel> CreateBookmark() {
		return Api.BookmarkApi.Create (Id);
	}

	public UniPromise.Promise<Unit> RemoveBookmark() {
		return Api.BookmarkApi.Remove (Id);
	}

	public enum Permission
	{
		/// <summary>
		/// The later members take the next values: Watcher is 1 and WithoutPoint is 2.
		/// </summary>
		Visitor = 0, Watcher, WithoutPoint
	}

}
