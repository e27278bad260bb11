using Xunit;

/// <summary>Job 1, app bootstrap: the first scene's GameController makes the shared managers from its prefabs.</summary>
public class BootstrapTests
{
	[Fact]
	public void TheFirstSceneMakesTheSharedManagers()
	{
		GameHarness.Start();

		Player.SceneBuilder.Start("Title");
		GameHarness.RunUntil(() => SceneController.Current != null && SceneController.Current is TitleController, 5000);

		Assert.True(SingletonBehaviour<PushNotification>.Exist);
		Assert.True(SingletonBehaviour<LocalNotificationManager>.Exist);
		Assert.True(SingletonBehaviour<AssetBundleLoader>.Exist);
		Assert.True(SingletonBehaviour<IntervalLogger>.Exist);
	}
}
