using System;
using System.IO;
using System.Linq;
using LocalDataBase;
using Xunit;

/// <summary>Job 6, local storage: the SQLite tables are made on a first start and the user's rows restored into them.</summary>
public class LocalStorageTests
{
	[Fact]
	public void AFirstStartMakesTheTablesAndRestoresTheUsersRows()
	{
		GameHarness.LoadGame();

		LocalStorage.Initialize();

		Assert.False(SchemaVersionStorage.Check());
		Assert.Equal(Game.User.Avatars.Select(a => a.id.Value).OrderBy(id => id), AvatarRecord.Table().ToList().Select(r => r.avatarId).OrderBy(id => id));
	}

	[Fact]
	public void ADatabaseFileThatCannotBeOpenedFailsTheLoadOnce()
	{
		GameHarness.Start();
		BaseSQLiteStorage<SchemaVersionRecord>.Migrate();
		// A folder where the database file should be: it cannot be opened, and deleting the file frees no room.
		var kept = DataService.FilePath + ".kept";
		File.Move(DataService.FilePath, kept);
		Directory.CreateDirectory(DataService.FilePath);
		try {
			Assert.ThrowsAny<Exception>(() => DataService.ReLoadDB());
		} finally {
			Directory.Delete(DataService.FilePath);
			File.Move(kept, DataService.FilePath);
			DataService.ReLoadDB();
		}
	}
}
