/*
 * Brings the local SQLite database up to the current schema at startup. Migration runs in a
 * transaction; if it throws, the database is reloaded and migration is retried from scratch. When
 * the file was new or had to be recreated, Restore rebuilds its contents from the user data loaded
 * from the server.
 */
using System;
using System.IO;

using UnityEngine;

using LocalDataBase;
using Model;

public class LocalStorage
{
	public static void Initialize()
	{
		// Stays true only when the file already existed and migration succeeded; false triggers
		// Restore.
		var createdDbFile = true;
		if (!File.Exists(DataService.FilePath))
		{
			createdDbFile = false;
			BaseSQLiteStorage<SchemaVersionRecord>.Migrate(); // テーブル作る
		}

		var intervalLogger = SingletonBehaviour<IntervalLogger>.Instance;
		intervalLogger.Begin("SQLite/Init");
		Action migrate = ()=>
		{
			intervalLogger.Begin("SQLite/Migrate");
			BaseSQLiteStorage<AvatarRecord>.Migrate();
			BaseSQLiteStorage<BalloonRecord>.Migrate();
			BaseSQLiteStorage<BusinessRecord>.Migrate();
			BaseSQLiteStorage<FacilityRecord>.Migrate();
		    BaseSQLiteStorage<LuckyBagRecord>.Migrate();
			BaseSQLiteStorage<ParadeDeliveryRecord>.Migrate();
			BaseSQLiteStorage<ParadeNobleRecord>.Migrate();
			BaseSQLiteStorage<ProposalRecord>.Migrate();
			BaseSQLiteStorage<RecipeRecord>.Migrate();
			BaseSQLiteStorage<RouletteRecord>.Migrate();
			BaseSQLiteStorage<ShopRecord>.Migrate();
			BaseSQLiteStorage<SlotMachineRecord>.Migrate();
			SqliteRecodeBase<TradeVoyageRecord>.Migrate();
			BaseSQLiteStorage<ShoppingCartRecode>.Migrate();
			intervalLogger.End("SQLite/Migrate");

			if(SchemaVersionStorage.Check()) SchemaVersionStorage.Update();
		};

		// On failure, reloads the database, recreates the tables and treats the file as new so its
		// data is restored.
		Action<Exception> fallback = (ex) =>
		{
			createdDbFile = false;
			Debug.LogWarning(ex.Message);
			DataService.ReLoadDB();
			BaseSQLiteStorage<SchemaVersionRecord>.Migrate(); // テーブル作る
			migrate();
		};
		Transaction.Execute(migrate, fallback);
		Debug.Log("[<color=yellow>LocalStorage</color>]VersionUP: Table Migrate");

		intervalLogger.End("SQLite/Init");

		if (!createdDbFile)
		{
		    Restore();
		}
	}

	/// <summary>
	/// Deletes the file, so the following Initialize finds no file and restores everything from
	/// Game.User.
	/// </summary>
	public static void Clear()
	{
		DataService.ClearDBFile();
		DataService.ReLoadDB();
		Initialize();
	}

	/// <summary>
	/// Needs Game.User to be loaded. Roulette, slot machine and lucky bag records are restored only
	/// while those events are active.
	/// </summary>
	static void Restore()
	{
		var user = Game.User;
		var avatar = Game.User.Avatars;
		var proposal = Game.User.Proposals;
		var facility = Game.User.Facilities;

		AvatarStorage.Restore(avatar);
		ProposalStorage.Restore(proposal);
		FacilityStorage.Restore(facility);

		ShopStorage.Restore(user);
		RecipeStorage.Restore(user.Level);

		if (OprRoulette.ExistActiveCrystalRoulettes)
		{
			RouletteStorage.Restore();
		}
		if (EvtSlotMachine.IsActive())
		{
			SlotMachineStorage.Restore();
		}
		if (Game.Evt.IsLuckyBagShopOpen)
		{
		    LuckyBagStorage.Restore();
		}
	}
}
