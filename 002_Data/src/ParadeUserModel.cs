/*
 * Exposes a parade player's profile fields. It resolves the player's rank from the master rank
 * list by mstRankId, once, in the constructor, and keeps it in MstRank.
 */
using Data;
using Model;

public class ParadeUserModel : IIdentifiedModel
{
	Data.ParadeUser data;
	public ParadeUserModel(Data.ParadeUser data)
	{
		this.data = data;
		MstRank = IModelListExtension.FetchById(Game.Mst.Ranks, data.mstRankId);
	}

	public int Id { get { return data.id; } }
	public string Nickname { get { return data.nickname; } }
	public GameTime LastAccessedAt { get { return data.lastAccessedAt; } }
	public int Level { get { return data.level; } }
	public AvatarModel HeadAvatar { get { return data.headAvatar; } }
	public Model.MstRank MstRank { get; private set; }
}
