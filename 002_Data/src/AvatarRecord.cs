/*
 * Maps one SQLite row per avatar, holding its id, a born flag and nine skill levels, with a lookup
 * by avatar id that the avatar storage uses to find or create the row.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class AvatarRecord : LocalDataBase.SqliteRecodeBase<AvatarRecord> {
    public AvatarRecord() {}

    public int avatarId { get; set; }
    public bool born { get; set; }
    public int farmingLevel { get; set; }
    public int fishingLevel { get; set; }
    public int huntingLevel { get; set; }
    public int miningLevel { get; set; }
    public int smithingLevel { get; set; }
    public int cookingLevel { get; set; }
    public int tailoringLevel { get; set; }
    public int talkingLevel { get; set; } 
    public int voyagingLevel { get; set; }

    /// <summary>
    /// Returns the first row with this avatar id, or null when none exists.
    /// </summary>
    public static AvatarRecord FindByAvatarId(int avatarId) {
        return AvatarRecord.Table().Where(r => r.avatarId == avatarId).FirstOrDefault();
    }
}
