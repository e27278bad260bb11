using System.Linq;
using Xunit;

public class IngameSceneTests : SceneTest
{
	// The Ingame scene, ready: loaded, and the first polling answered (it counts the stand-in's one visitor), so
	// that no request is on its way when the scene moves on.
	static IngameController ReadyIngame()
	{
		StartScene("Ingame");
		RunUntil(() => IngameController.Instance != null && IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1,
			"the Ingame scene is ready", 60);
		return IngameController.Instance;
	}

	[Fact]
	public void FamilyTreeShowsTheTree()
	{
		ReadyIngame().MoveScene("FamilyTree");

		RunUntil(() => SceneController.Current is FamilyTreeController && SceneController.Current.Loaded, "the FamilyTree scene is loaded", 30);
		var records = SingletonBehaviour<FamilyTreeUIRoot>.Instance.FamilyRecordSheet.GetComponentsInChildren<FamilyRecord>();
		// The head, Arthur, and his wife from another player's town.
		Assert.Contains(records, r => r.PlayerNameLabelText == "Arthur");
		Assert.Contains(records, r => r.PlayerNameLabelText == "Hollis");
		Assert.Empty(Exceptions);
	}
}
