/*
 * A social mission: title, description, button text, URL and reward amount.
 */
namespace Data
{
	using Model;

	public class MstSocialMission
	{
		public int id;
		public string title;
		public string description;
		public string buttonText;
		public string url;
		public int rewardAmount;
	}
}
