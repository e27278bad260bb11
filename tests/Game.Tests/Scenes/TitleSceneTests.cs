using System.Reflection;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleSceneTests : SceneTest
{
	[Fact]
	public void TheStartButtonMovesOnToAReadyIngame()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");

		((TitleController)SceneController.Current).OnStartButtonClicked();

		// OnSceneLoaded runs once the scene is loaded; its after-load flow ends in StartIngame, which starts the polling.
		var polling = typeof(PollingController).GetField("isActive", BindingFlags.Instance | BindingFlags.NonPublic);
		RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded
			&& (bool)polling.GetValue(UnityEngine.Object.FindObjectOfType(typeof(PollingController))), "the Ingame scene is ready", 60);
		Assert.Equal("Ingame", SceneManager.GetActiveScene().name);
		Assert.Empty(Exceptions);
	}
}
