using System;
using Xunit;

/// <summary>Job 4, core game data: Game.Load takes the environment, signs in, loads the four data sets and modernizes.</summary>
public class GameDataLoadTests
{
	[Fact]
	public void GameLoadBuildsTheUserFromTheServersData()
	{
		GameHarness.Start();

		var progress = Game.Load();
		GameHarness.RunUntil(() => Game.IsReady, 5000);

		Assert.False(progress.IsLoading);
		Assert.Equal(Game.Mst.Revision, Game.Env.LatestMstRevision);
		Assert.InRange((GameTime.Now.DateTimeOffset - DateTimeOffset.Now).TotalSeconds, -15, 15);
		Assert.Equal(1, Game.User.Rank.Level);
		Assert.Equal("Arthur", Game.User.Avatars.FamilyHead.name);
		Assert.NotNull(Game.User.Facilities.MyHouse);
	}
}
