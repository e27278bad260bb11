using System.Collections.Generic;

/// <summary>
/// The family's level of each skill: the highest level any of the given avatars has in it.
/// </summary>
public class FamilySkillCalculator
{
	private readonly int[] levels = new int[(int)Skill.Type.TypeCount];

	public FamilySkillCalculator(IEnumerable<AvatarModel> avatars)
	{
		foreach (var avatar in avatars)
		{
			for (var type = Skill.Type.BeginType; type <= Skill.Type.LastType; type++)
			{
				var level = avatar.skill.GetSkillLevelInType(type);
				if (levels[(int)type] < level)
				{
					levels[(int)type] = level;
				}
			}
		}
	}

	/// <summary>
	/// None and types out of range give 0.
	/// </summary>
	public int this[Skill.Type type]
	{
		get { return this[(int)type]; }
	}

	public int this[int type]
	{
		get { return (type >= 0 && type < levels.Length) ? levels[type] : 0; }
	}
}
