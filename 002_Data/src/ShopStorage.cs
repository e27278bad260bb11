/*
 * Decides when a shop item shows its new icon: while a record exists whose endAt is ahead and
 * whose showedNewIcon is false. Record and Restore open a 24-hour window, and HideNewIcon and
 * Restore's ownership check close it. Refresh deletes records for shops unlocked between two
 * levels. Readers share a static cached table that writers mark stale through isRefresh.
 */
using System.Collections.Generic;
using LocalDataBase;
using Model;
using SQLite4Unity3d;
using UniLinq;

public class ShopStorage : BaseSQLiteStorage<ShopRecord>
{
	public static void Restore(UserModel user)
	{
		// At level 1 nothing is restored and the table is left as it is.
		if(user.Level == 1 )return;
		
		List<MstShop> mstShops = MstShop.FindAllByRequiredLevel(user.Level);
		Transaction.Execute(delegate
		{
			List<int> ids = mstShops.Select((MstShop m) => m.Id).ToList<int>();
			TableQuery<ShopRecord> deleteRecords = ShopRecord.Table().Where((ShopRecord r) => ids.Contains(r.itemId));
			foreach (ShopRecord shopRecord in deleteRecords)
			{
				shopRecord.Delete();
			}
			using (List<MstShop>.Enumerator enumerator = mstShops.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					MstShop mstShop = enumerator.Current;
					ShopRecord shopRecord2 = ShopStorage.FindOrCreate(mstShop.Id);
					// endAt is filled only when empty, as on records deleted above, and gets now
					// plus 24 hours.
					if (shopRecord2.endAt == null)
					{
						shopRecord2.endAt = GameTime.Now.AddHours(24.0).ToString();
					}
					if (!shopRecord2.showedNewIcon)
					{
						int allowedAmount = mstShop.AllowedAmount(user.Level);
						int hasAmount = 0;
						// Animal shops count the total capacity of matching facilities, other
						// shops the owned count; owning exactly the allowed amount, for example 3
						// of 3, hides the icon.
						if (mstShop.Category == MstShop.Categories.Animal)
						{
							List<FacilityModel> facilities = user.Facilities.FindAll((FacilityModel f) => f.mstFacilityId == mstShop.PurchasableId);
							hasAmount = facilities.Sum((FacilityModel f) => f.Capacity);
						}
						else
						{
							hasAmount = user.AmountOfHavingFacility(mstShop.PurchasableId);
						}
						if (hasAmount == allowedAmount)
						{
							shopRecord2.showedNewIcon = true;
						}
					}
					shopRecord2.Save();
					ShopStorage.isRefresh = true;
				}
			}
		}, null);
	}

	public static void Refresh(int beforeLevel, int afterLevel)
	{
		// Nothing happens for a non-positive starting level or when the level did not rise.
		if (beforeLevel <= 0)
		{
			return;
		}
		if (beforeLevel >= afterLevel)
		{
			return;
		}
		Transaction.Execute(delegate
		{
			// Picks shops with any config unlocked in (beforeLevel, afterLevel]: going from 4 to 6
			// matches required levels 5 and 6.
			List<int> ids = Game.Mst.Shops.FindAll((MstShop s) => s.Configs.Exists(c => beforeLevel < c.RequiredLevel && c.RequiredLevel <= afterLevel)).ConvertAll<int>((MstShop s) => s.Id).ToArray<int>().ToList<int>();
			TableQuery<ShopRecord> deleteRecords = ShopRecord.Table().Where((ShopRecord r) => ids.Contains(r.itemId));
			foreach (ShopRecord shopRecord in deleteRecords)
			{
				shopRecord.Delete();
			}
		}, null);
	}

	public static void Record(MstShop mstShop)
	{
		ShopRecord shopRecord = ShopStorage.FindOrCreate(mstShop.Id);
		// Opens a fresh 24-hour window with the icon unhidden.
		shopRecord.endAt = GameTime.Now.AddHours(24.0).ToString();
		shopRecord.showedNewIcon = false;
		shopRecord.Save();
		ShopStorage.isRefresh = true;
	}

	public static bool ShouldShowNewIcon(MstShop mstShop)
	{
		// Reloads the cache on first use or after any writer set isRefresh, then clears the flag.
		if (ShopStorage.tableChach == null || ShopStorage.isRefresh)
		{
			ShopStorage.tableChach = ShopRecord.Table().ToList<ShopRecord>();
		}
		ShopStorage.isRefresh = false;
		if (!ShopStorage.tableChach.Exists((ShopRecord r) => r.itemId == mstShop.Id))
		{
			return false;
		}
		ShopRecord record = ShopStorage.tableChach.Find((ShopRecord r) => r.itemId == mstShop.Id);
		// Shows only when endAt is still in the future and the icon was not hidden; with no record
		// there is no icon.
		return !(record.endAt == null) && (GameTime.Parse(record.endAt) > GameTime.Now && !record.showedNewIcon);
	}

	public static bool ShouldShowNewIconExists(List<MstShop> mstShop)
	{
		if (ShopStorage.tableChach == null || ShopStorage.isRefresh)
		{
			ShopStorage.tableChach = ShopRecord.Table().ToList<ShopRecord>();
		}
		ShopStorage.isRefresh = false;
		// True if any listed shop qualifies under the ShouldShowNewIcon rule; an empty list gives
		// false.
		return mstShop.Exists(delegate(MstShop i)
		{
			if (!ShopStorage.tableChach.Exists((ShopRecord r) => r.itemId == i.Id))
			{
				return false;
			}
			ShopRecord record = ShopStorage.tableChach.Find((ShopRecord r) => r.itemId == i.Id);
			return !(record.endAt == null) && (GameTime.Parse(record.endAt) > GameTime.Now && !record.showedNewIcon);
		});
	}

	public static void HideNewIcon(MstShop purchaseMstShop)
	{
		ShopRecord shopRecord = ShopStorage.FindOrCreate(purchaseMstShop.Id);
		shopRecord.showedNewIcon = true;
		shopRecord.Save();
		ShopStorage.isRefresh = true;
	}

	public static ShopRecord FindOrCreate(int itemId)
	{
		ShopRecord shopRecord = ShopRecord.FindByItemId(itemId);
		if (shopRecord == null)
		{
			shopRecord = ShopRecord.Create();
		}
		shopRecord.itemId = itemId;
		return shopRecord;
	}

	/// <summary>
	/// Set after each write so the next reader reloads tableChach.
	/// </summary>
	private static bool isRefresh;

	/// <summary>
	/// In-memory copy of the whole ShopRecord table, shared by both icon checks.
	/// </summary>
	private static List<ShopRecord> tableChach;
}
