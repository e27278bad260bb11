/*
 * The player's user record: identity, tutorial and terms state, status, timers, popularity,
 * tutorials, roulettes, achievements, settings, sub-status, sales, video reward, login bonus and
 * notification.
 */
namespace Data
{
	using System.Collections.Generic;

	public class User
	{
		public int id;
		public string nickname;
		public string userCode;
		public bool pushNotificationEnabled;
		public TutorialStates tutorialState;
		public bool agreedToTerms;
		public UserStatus status;
		public UserTimer timer;
		public Model.Popularity popularity;
		public List<SupplementalTutorialModel> supplementalTutorials;
		public List<UserRoulette> roulettes;
		public AchievementTrackerCollection achievementTrackers;
		public UserSettings settings;
		public UserSubStatus subStatus;
		public List<UserFirstCrystalSale> firstCrystalSales;
		public Model.TimeSale timeSale;
		public Model.AssortmentSale assortmentSale;
		public VideoReward videoReward;
		public UserLoginBonus loginBonus;
		public Notification notification;
		
		/// <summary>
		/// Only subStatus and firstCrystalSales get values here; every other reference field starts
		/// null until assigned, and subclasses such as NeighborUser add their own initialization
		/// after this runs.
		/// </summary>
		public User()
		{
			this.subStatus = new UserSubStatus();
			this.firstCrystalSales = new List<UserFirstCrystalSale>();
		}
	}
}
