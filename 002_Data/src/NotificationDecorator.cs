/*
 * Maps notification types and facility categories to localized texts, notification types and fixed
 * ids. SettingTitleText covers each NotificationModel.Type listed in its switch and throws on any
 * other. The stock-farm trio accepts only Pasture, Sheepfold and Poultry, and the explorer trio
 * only Mountain, Sea and Mine; any other category throws an Exception. Within each trio, one
 * category gives a matching type, message and id.
 */
using Model;
using System;

public static class NotificationDecorator
{
	/// <summary>
	/// Each listed type has its own setting key. A type missing from the switch throws instead of
	/// returning empty, so a new NotificationModel.Type needs a case here, or this call fails at
	/// run time.
	/// </summary>
	public static string SettingTitleText(NotificationModel.Type type)
	{
		switch (type)
		{
			case NotificationModel.Type.Information:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Information");
			}
			case NotificationModel.Type.Birth:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Birth");
			}
			case NotificationModel.Type.FacilityBuilt:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.FacilityBuilt");
			}
			case NotificationModel.Type.KingOrder:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.KingOrder");
			}
			case NotificationModel.Type.PrincessOrder:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.PrincessOrder");
			}
			case NotificationModel.Type.Cart:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Cart");
			}
			case NotificationModel.Type.School:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.School");
			}
			case NotificationModel.Type.VoyageEvent:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.VoyageEvent");
			}
			case NotificationModel.Type.VoyageArrival:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.VoyageArrival");
			}
			case NotificationModel.Type.VoyageImpossible:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.VoyageImpossible");
			}
			case NotificationModel.Type.Mine:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Mine");
			}
			case NotificationModel.Type.Mountain:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Mountain");
			}
			case NotificationModel.Type.Sea:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Sea");
			}
			case NotificationModel.Type.Parade:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Parade");
			}
			case NotificationModel.Type.Ship:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Ship");
			}
			case NotificationModel.Type.Exam:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Exam");
			}
			case NotificationModel.Type.Graduate:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Graduate");
			}
			case NotificationModel.Type.Nursery:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Nursery");
			}
			case NotificationModel.Type.Tutor:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Tutor");
			}
			case NotificationModel.Type.TreeFacility:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.TreeFacility");
			}
			case NotificationModel.Type.Crops:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Crops");
			}
			case NotificationModel.Type.Egg:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Egg");
			}
			case NotificationModel.Type.Milk:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Milk");
			}
			case NotificationModel.Type.Wool:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Wool");
			}
			case NotificationModel.Type.Manufacturer:
			{
				return Localization.Get("NotificationSettingWindow.SettingItem.Manufacturer");
			}
		}
		throw new Exception("未登録のTypeがある");
	}

	/// <summary>
	/// Pasture maps to Milk, Sheepfold to Wool and Poultry to Egg; StockFarmMessage and StockFarmId
	/// follow the same three categories.
	/// </summary>
	public static NotificationModel.Type StockFarmType(FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Pasture:
			{
				return NotificationModel.Type.Milk;
			}
			case FacilityCategory.Sheepfold:
			{
				return NotificationModel.Type.Wool;
			}
			case FacilityCategory.Poultry:
			{
				return NotificationModel.Type.Egg;
			}
		}
		throw new Exception("牧場以外では使わないでください");
	}

	/// <summary>
	/// Message keys for the same three stock-farm categories; any other category throws.
	/// </summary>
	public static string StockFarmMessage(FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Pasture:
			{
				return Localization.Get("StockFarm.Cow.Notification");
			}
			case FacilityCategory.Sheepfold:
			{
				return Localization.Get("StockFarm.Seep.Notification");
			}
			case FacilityCategory.Poultry:
			{
				return Localization.Get("StockFarm.Chicken.Notification");
			}
		}
		throw new Exception("牧場以外では使わないでください");
	}

	/// <summary>
	/// Returns a fixed number for each category: 15000 for Pasture, 16000 for Sheepfold and 14000
	/// for Poultry. Any other category throws, as in the two methods above.
	/// </summary>
	public static int StockFarmId(FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Pasture:
			{
				return 15000;
			}
			case FacilityCategory.Sheepfold:
			{
				return 16000;
			}
			case FacilityCategory.Poultry:
			{
				return 14000;
			}
		}
		throw new Exception("牧場以外では使わないでください");
	}

	/// <summary>
	/// Mountain, Sea and Mine map to notification types of the same names.
	/// </summary>
	public static NotificationModel.Type ExplorerType(Model.FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Mountain:
			{
				return NotificationModel.Type.Mountain;
			}
			case FacilityCategory.Sea:
			{
				return NotificationModel.Type.Sea;
			}
			case FacilityCategory.Mine:
			{
				return NotificationModel.Type.Mine;
			}
		}
		throw new Exception("海・山・採掘場以外では使わないでください");
	}

	/// <summary>
	/// Message keys for the three explorer categories; any other category throws.
	/// </summary>
	public static string ExplorerMessage(FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Mountain:
			{
				return Localization.Get("Mountain.Notification");
			}
			case FacilityCategory.Sea:
			{
				return Localization.Get("Sea.Notification");
			}
			case FacilityCategory.Mine:
			{
				return Localization.Get("Mine.Notification");
			}
		}
		throw new Exception("海・山・採掘場以外では使わないでください");
	}

	/// <summary>
	/// Fixed numbers for each explorer category: 12000 for Mountain, 13000 for Sea and 11000 for
	/// Mine. Any other category throws, as in the two methods above.
	/// </summary>
	public static int ExplorerId(FacilityCategory category)
	{
		switch (category)
		{
			case FacilityCategory.Mountain:
			{
				return 12000;
			}
			case FacilityCategory.Sea:
			{
				return 13000;
			}
			case FacilityCategory.Mine:
			{
				return 11000;
			}
		}
		throw new Exception("海・山・採掘場以外では使わないでください");
	}
}
