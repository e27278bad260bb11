/*
 * Struct for one rank: id, level, name, category, a rangeMin to rangeMax span, an avatar modifier
 * and a user level limit.
 */
namespace Data
{
    using Model;

    public struct MstRank
    {
        public int id;
        public int level;
        public string name;
        public Model.MstRank.Categories category;
        public int rangeMin;
        public int rangeMax;
        public int avatarModifier;
        public int userLevelLimit;
    }
}
