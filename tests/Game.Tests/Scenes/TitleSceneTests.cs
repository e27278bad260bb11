/*
 * Both tests start the Title scene, wait until its controller is loaded, and press start. One
 * follows the move to a polling Ingame scene. The other makes the version check fail and expects
 * the title to stay, with input freed.
 */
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

		// OnSceneLoaded's after-load flow ends in StartIngame, which starts the polling; its first answer counts the
		// visitor that the stand-in's polling data holds.
		RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded
			&& Game.User.popularity.visitorCount == 1, "the Ingame scene is ready and polls", 60);
		Assert.Equal("Ingame", SceneManager.GetActiveScene().name);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AStartWhoseVersionCheckFailsFreesTheTitleForAnotherTry()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
		var title = SceneController.Current;

		using (new ServedAnswer("api/game/check_version.status.json", "500"))
		{
			((TitleController)title).OnStartButtonClicked();
			// Input is locked at the click itself, before any answer has arrived.
			Assert.True(SingletonBehaviour<UIManager>.Instance.IsLocked);
			RunUntil(() => !SingletonBehaviour<UIManager>.Instance.IsLocked, "the failed check frees the input");
		}
		// The same controller is still current, so no scene change happened.
		Assert.Same(title, SceneController.Current);
		Assert.Empty(Exceptions);
	}
}
