// 固定値ダミーアバターキャラクター
public class DummyAvatarModel : AvatarModel
{
    public string atlasName;
    /// <summary>
    /// Selects the localized message and the tutor and parade groups below.
    /// </summary>
    public DummyType type;

    public DummyAvatarModel() : base() {}

    /// <summary>
    /// Picks the localized "cannot clarify" line for this dummy's type. Butler, Maid, the four
    /// teachers and the seven parade leaders each have their own key, and every other type,
    /// including all follower types, falls back to the Other key.
    /// </summary>
    public string CannotClarifyMessage
    {
        get
        {
            switch (this.type)
            {
                case DummyType.Butler:            return Localization.Get("AvatarCommentWindow.CannotClarify.Butler");
                case DummyType.Maid:              return Localization.Get("AvatarCommentWindow.CannotClarify.Maid");
                case DummyType.PhysicalTeacher:   return Localization.Get("AvatarCommentWindow.CannotClarify.PhysicalTeacher");
                case DummyType.BrainTeacher:      return Localization.Get("AvatarCommentWindow.CannotClarify.BrainTeacher");
                case DummyType.AlmightyTeacher:   return Localization.Get("AvatarCommentWindow.CannotClarify.AlmightyTeacher");
                case DummyType.CharmTeacher:      return Localization.Get("AvatarCommentWindow.CannotClarify.CharmTeacher");
                case DummyType.Knight:            return Localization.Get("AvatarCommentWindow.CannotClarify.Knight");
                case DummyType.Minister:          return Localization.Get("AvatarCommentWindow.CannotClarify.Minister");
                case DummyType.Princess:          return Localization.Get("AvatarCommentWindow.CannotClarify.Princess");
                case DummyType.Prince:            return Localization.Get("AvatarCommentWindow.CannotClarify.Prince");
                case DummyType.Prince2:           return Localization.Get("AvatarCommentWindow.CannotClarify.Prince2");
                case DummyType.Queen:             return Localization.Get("AvatarCommentWindow.CannotClarify.Queen");
                case DummyType.King:              return Localization.Get("AvatarCommentWindow.CannotClarify.King");
                default:                          return Localization.Get("AvatarCommentWindow.CannotClarify.Other");
            }
        }
    }

    /// <summary>
    /// True only for the four teacher types (physical, charm, brain and almighty); Butler, Maid and
    /// the parade types return false.
    /// </summary>
    public static bool IsTutor(DummyType type)
    {
        switch (type)
        {
            case DummyType.PhysicalTeacher:
            case DummyType.CharmTeacher:
            case DummyType.BrainTeacher:
            case DummyType.AlmightyTeacher:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// True for the seven leader types Knight, Minister, Princess, Prince, Prince2, Queen and King,
    /// and for the follower type of each; Butler, Maid and the teachers return false.
    /// </summary>
    public static bool IsParade(DummyType type)
    {
        switch (type)
        {
            case DummyType.Knight:
            case DummyType.Minister:
            case DummyType.Princess:
            case DummyType.Prince:
            case DummyType.Queen:
            case DummyType.King:
            case DummyType.KnightFollower:
            case DummyType.MinisterFollower:
            case DummyType.PrincessFollower:
            case DummyType.PrinceFollower:
            case DummyType.QueenFollower:
            case DummyType.KingFollower:
            case DummyType.Prince2:
            case DummyType.Prince2Follower:
                return true;
            default:
                return false;
        }
    }
}
