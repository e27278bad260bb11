using System.Linq;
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
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void DNAReferenceListsTheTraits()
	{
		ReadyIngame().MoveDNAReference();

		RunUntil(() => SceneController.Current is DNAReferenceController && SceneController.Current.Loaded, "the DNAReference scene is loaded", 30);
		// It opens on the face tab.
		var traits = UnityEngine.Object.FindObjectsOfType<DNATrait>();
		Assert.NotEmpty(traits);
		Assert.All(traits, t => Assert.Equal(Model.MstAvatarTrait.Categories.Face, t.MstData.Category));
		Assert.Empty(Exceptions);
	}
}
