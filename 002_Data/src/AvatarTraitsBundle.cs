/// <summary>
/// Holds arrays of avatar trait ids and trait color ids.
/// </summary>
public class AvatarTraitsBundle
{
    public int[] mstAvatarTraitIds;
    public int[] mstAvatarTraitColorIds;
}
