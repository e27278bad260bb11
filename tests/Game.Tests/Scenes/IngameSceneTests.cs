using System.Linq;
using UnityEngine;
using Xunit;

public class IngameSceneTests : SceneTest
{
	[Fact]
	public void FamilyTreeShowsTheTree()
	{
		ReadyIngame().MoveScene("FamilyTree");

		RunUntil(() => SceneController.Current is FamilyTreeController && SceneController.Current.Loaded, "the FamilyTree scene is loaded", 30);
		var records = SingletonBehaviour<FamilyTreeUIRoot>.Instance.FamilyRecordSheet.GetComponentsInChildren<FamilyRecord>();
		// The head, Arthur, and his wife from another player's town.
		Assert.Contains(records, r => r.PlayerNameLabelText == "Arthur");
		Assert.Contains(records, r => r.PlayerNameLabelText == "Hollis");

		// The back key returns to the town, loaded anew (the game's data with it) and polling again.
		var town = Game.User;
		Input.SetKeyDown(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKeyDown(KeyCode.Escape, false);
		RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded
			&& Game.User != town && Game.User.popularity.visitorCount == 1, "the Ingame scene is ready again", 60);
		Assert.Empty(Exceptions);
	}
}
