using UnityEngine.SceneManagement;
using Xunit;

public class TitleSceneTests : SceneTest
{
	[Fact]
	public void TheStartButtonMovesOnToIngame()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");

		((TitleController)SceneController.Current).OnStartButtonClicked();

		RunUntil(() => SceneController.Current is IngameController, "the Ingame scene is loaded");
		Assert.Equal("Ingame", SceneManager.GetActiveScene().name);
	}
}
