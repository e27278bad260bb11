/*
 * A pirate member's name with personality, intelligence, vitality and charm integer stats.
 */
namespace Data
{
	using Model;

	public class MstPirateMember
	{
		public int personality;
		public int intelligence;
		public int vitality;
		public int charm;
		public string name;
	}
}
