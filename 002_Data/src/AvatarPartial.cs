/// <summary>
/// Pairs an avatar id with that avatar's work value and its skill.
/// </summary>
public struct AvatarPartial
{
	public int avatarId;
	public AvatarModel.Work work;
	public Skill skill;
};
