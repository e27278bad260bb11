using Xunit;

/// <summary>Job 2, title: the environment update takes the asset host from the server's version check.</summary>
public class AppEnvironmentTests
{
	[Fact]
	public void TheVersionCheckGivesTheAssetHostAndMakesTheEnvironmentReady()
	{
		GameHarness.Start();
		// The build's own environment; the update drops the memory override back to it.
		AppConfig.Environment.Default = AppEnvironment.Option.Local;

		var environment = GameHarness.Await(Game.UpdateAppEnvironment(), 5000);

		Assert.True(environment.IsReady);
		Assert.Equal("release", environment.Endpoint);
		Assert.Equal("http://localhost:3000", environment.AssetHost);
	}
}
