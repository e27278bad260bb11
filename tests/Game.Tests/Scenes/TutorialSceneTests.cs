using UnityEngine;
using Xunit;

// The scenes of a new player: the terms, the prologue and the avatar creation, each up to where it waits for the player.
public class TutorialSceneTests : SceneTest
{
	static bool Shows<T>() where T : Component
	{
		var ui = (T)Object.FindObjectOfType(typeof(T));
		return ui != null && ui.gameObject.activeInHierarchy;
	}

	[Fact]
	public void PolicyShowsTheTerms()
	{
		StartScene("Policy");

		RunUntil(() => SceneController.Current is PolicyController && SceneController.Current.Loaded && Shows<TOSWindow>(), "the terms are shown");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void PrologueShowsItsStory()
	{
		// The Ingame scene sends a player in the tutorial on to its scene.
		ReadyIngame().MoveScene("Prologue");

		RunUntil(() => SceneController.Current is PrologueController && SceneController.Current.Loaded && Shows<PrologueView>(), "the prologue is shown", 30);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AvatarCreateAsksForAName()
	{
		StartScene("AvatarCreate");

		RunUntil(() => SceneController.Current is AvatarCreateController && SceneController.Current.Loaded && Shows<AvatarNameSelectView>(), "the name is asked for");
		Assert.Empty(Exceptions);
	}
}
