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

	[Fact]
	public void ObstacleRemovedWithCrystalsAndLockedHarborNoticed()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		// The stone, whose tool is not in stock: the tool dropped on it asks for crystals.
		var obstacle = Object.FindObjectsOfType<ObstacleObject>().First(o => o.name.StartsWith("Stone"));
		// The user taps it, closes the tips of the first time, drops the tool of its dialog on it and pays.
		obstacle.OnTap(true);
		DestructionDialog dialog = null;
		RunUntil(() =>
		{
			CloseTips();
			dialog = Object.FindObjectsOfType<DestructionDialog>().FirstOrDefault();
			return dialog != null;
		}, "the obstacle's dialog is open");
		dialog.OnSelect(obstacle.gameObject);
		UseDiamondWindow confirm = null;
		RunUntil(() => (confirm = Object.FindObjectsOfType<UseDiamondWindow>().FirstOrDefault()) != null, "the crystals are asked");
		confirm.OnOKButtonClicked();
		// The spent crystals fall from the obstacle; when they have faded, the HUD counts them down.
		var left = (crystal - Game.Config.Price.obstacleRemoveCost).ToString();
		RunUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.name == "diamondLabel" && l.text == left), "the HUD shows the crystals left");
		Assert.Equal(crystal - Game.Config.Price.obstacleRemoveCost, Game.User.Crystal);

		// The harbor is locked below its rank: tapping it says so.
		Object.FindObjectsOfType<TradeShipHarbor>().FirstOrDefault().OnTap(true);
		Assert.NotNull(Object.FindObjectsOfType<PopupMessage>().FirstOrDefault());
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FacilityIsPutableOnlyOnFreeLand()
	{
		ReadyIngame();
		var house = SingletonBehaviour<FacilityManager>.Instance.MyHouse;
		var mailbox = Game.Mst.Facilities.First(f => f.Category == Model.FacilityCategory.Mailbox);
		Assert.True(FacilityManager.IsPutable(mailbox, new GridUV(60, 60)));
		// Off the town's land, and on the house's tiles.
		Assert.False(FacilityManager.IsPutable(mailbox, new GridUV(2, 2)));
		Assert.False(FacilityManager.IsPutable(mailbox, house.GetGridPoint()));
		// The house itself, where it stands and one tile over onto free land; not half off the land.
		Assert.True(house.IsPutable());
		Assert.True(FacilityManager.IsPutable(house.MstData, new GridUV(60, 60), house));
		Assert.False(FacilityManager.IsPutable(house.MstData, new GridUV(70, 60), house));
		Assert.Empty(Exceptions);
	}
}
