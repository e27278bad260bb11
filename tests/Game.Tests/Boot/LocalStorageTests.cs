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
}
