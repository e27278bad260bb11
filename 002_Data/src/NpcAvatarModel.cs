// NPC所持アバターキャラクター
public class NpcAvatarModel : AvatarModel
{
    public enum Relationship {
        /// <summary>
        /// Only the first five values are explicit (0 to 4), so newComer continues at 5 and the
        /// later members take 6, 7 and 8.
        /// </summary>
        dreamboat = 1,
        weirdo = 0,
        attractive = 2,
        pleasing = 3,
        unsavory = 4,
        newComer,
        intelligent,
        vital,
        charming,
    }

    public string hashCode;
    public Relationship relationship;
    public int rankLevel; // Not maxRankのほうがいいかなと思ってこちらにした
    public bool rare; // ダイアログを出力するか否か

    public NpcAvatarModel() : base() {}

    public bool IsNewComer
    {
        get { return relationship == Relationship.newComer; }
    }

    /// <summary>
    /// Limits the NPC's rank modifier to twice the user's. With a user modifier of 3, an NPC
    /// modifier of 8 gives 6 and an NPC modifier of 5 gives 5.
    /// </summary>
    public int MarriageRankPoint()
    {
        int userRankModifier = Game.User.Rank.AvatarModifier;
        int MstRankModifier = Model.MstRank.FindByID(rankLevel).AvatarModifier;
        if (MstRankModifier <= (userRankModifier * 2)) {
            return MstRankModifier;
        } else {
            return userRankModifier * 2;
        }
    }

    public bool IsRare
    {
        get { return rare; }
    }
}
