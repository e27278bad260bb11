/*
 * Copies avatar models into avatar rows in the local SQLite store. Update finds or creates the row
 * through FindOrCreate, copies the nine skill levels from the model and saves it inside a
 * transaction. Restore runs Update only for avatars that have no row yet, and Delete removes a row
 * by the avatar's id.
 */
using System.Linq;
using Generic = System.Collections.Generic;
using LocalDataBase;

public class AvatarStorage : BaseSQLiteStorage<AvatarRecord> {
	public AvatarStorage() : base() {}

    public static void Restore(AvatarCollection avatars) {
        Transaction.Execute(() => {
            // This is a deferred query of stored ids; the Where below keeps only avatars missing
            // from it, so existing rows are left as they are.
            var ids = AvatarRecord.Table().Select(r => r.avatarId);
            var targetAvatars = avatars.Where(a => !ids.Contains(a.id.Value));
            foreach(var target in targetAvatars) {
                // This sets the flag on the model only; Update does not copy it into the row.
                if (target.Age >= 4) {
                    target.ShowedBorn = true;
                }
                AvatarStorage.Update(target);
            }
        });
    }

    public static void Update(AvatarModel avatar) {
        Transaction.Execute(() => {
            var target = AvatarStorage.FindOrCreate(avatar);

            target.cookingLevel = avatar.skill.CookingLevel;
            target.farmingLevel = avatar.skill.FarmingLevel;
            target.fishingLevel = avatar.skill.FishingLevel;
            target.huntingLevel = avatar.skill.HuntingLevel;
            target.miningLevel = avatar.skill.MiningLevel;
            target.smithingLevel = avatar.skill.SmithingLevel;
            target.tailoringLevel = avatar.skill.TailoringLevel;
            target.talkingLevel = avatar.skill.TalkingLevel;
            target.voyagingLevel = avatar.skill.VoyagingLevel;
            target.Save();
        });
    }

    public static void Delete(AvatarModel avatar) {
        AvatarRecord.Delete(avatar.id.Value);
    }

    /// <summary>
    /// Sets avatarId on both found and new rows but does not save; Update saves after filling the
    /// skill levels.
    /// </summary>
    public static AvatarRecord FindOrCreate(AvatarModel avatar) {
        var target = AvatarRecord.FindByAvatarId(avatar.id.Value);
        if (target == null) {
            target = AvatarRecord.Create();
        }
        target.avatarId = avatar.id.Value;
        return target;
    }
}
