using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 33 to 39, the family's members and their marriages, each from its entry in the town.</summary>
public class MarriageTests : SceneTest, System.IDisposable
{
	// The requests the game sent, as HTTPLogger writes them ("=> Patch http://localhost:3000/api/avatars/1?…").
	readonly List<string> sent = new List<string>();

	public MarriageTests()
	{
		Application.logMessageReceived += Record;
	}

	void System.IDisposable.Dispose()
	{
		Application.logMessageReceived -= Record;
		Dispose();
	}

	void Record(string message, string stackTrace, LogType type)
	{
		if (message.StartsWith("=> "))
			sent.Add(message.Replace("http://localhost:3000", ""));
	}

	// Runs until a request that starts so ("=> Patch /api/avatars/1") has gone out; returns it.
	string Sent(string request)
	{
		RunUntil(() => sent.Any(s => s.StartsWith(request)), request);
		return sent.Last(s => s.StartsWith(request));
	}

	static T Open<T>() where T : Object
	{
		T found = null;
		RunUntil(() => (found = Object.FindObjectsOfType<T>().LastOrDefault()) != null, typeof(T).Name + " is open");
		return found;
	}

	// The house tapped, the tips of its first visit closed, and the member of that name picked from its list.
	static AvatarWidgetView OpenMember(string name)
	{
		SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
		AvatarListItem member = null;
		RunUntil(() =>
		{
			foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating))
				tip.OnCloseButtonClicked();
			member = Object.FindObjectsOfType<AvatarListItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == name));
			return member != null;
		}, "the house lists " + name);
		member.AvatarListItemsTap();
		return Open<AvatarWidgetView>();
	}

	[Fact]
	public void MemberUsesAPowerUpItemAndAChildIsRenamed()
	{
		ReadyIngame();
		var arthur = Game.User.Avatars.FindByID(1);
		var vitality = arthur.ability.vitality;
		var view = OpenMember("Arthur");
		Open<AvatarAbilityWidget>().OnUseItemButton();
		var items = Open<UsePowerUpItemWindow>();
		items.OnAbilityTab();
		RunUntil(() => Object.FindObjectsOfType<UseAvatarPowerUpItem>().Any(), "the items are listed");
		var tonic = Object.FindObjectsOfType<UseAvatarPowerUpItem>().Single(i => i.Model.mstItemId == 300);
		tonic.OnUseAvatarPowerUpItem();
		items.OnUseButton();
		Open<AttentionConfirmWindow>().OnOKButtonClicked();
		Sent("=> Patch /api/avatars/1/power_up?mst_item_id=300");
		RunUntil(() => arthur.ability.vitality == vitality + 3, "Arthur's vitality is up");
		Assert.Equal(1, tonic.Model.amount);

		// The list closed and opened again, Cedric picked: a blank name is refused, his new one sent.
		items.Close();
		var list = Open<AvatarListWindow>();
		list.Close();
		RunUntil(() => list == null, "the list is closed");
		var cedric = Game.User.Avatars.FindByID(3);
		OpenMember("Cedric");
		Open<AvatarOperationMyHouseWidget>().OnNameChangeButtonClick();
		var input = Open<NameInputWindow>();
		input.GetComponentInChildren<UIInput>().value = "";
		input.OnOKButton();
		Open<ConfirmWindow>().OnOKButtonClicked();
		Assert.Equal("Cedric", input.GetComponentInChildren<UIInput>().value);
		input.GetComponentInChildren<UIInput>().value = "Cedric II";
		input.OnOKButton();
		Assert.Equal("=> Patch /api/avatars/3?name=Cedric+II", Sent("=> Patch /api/avatars/3?"));
		RunUntil(() => cedric.name == "Cedric II", "Cedric is renamed");
		Assert.Empty(Exceptions);
	}

	// The church tapped, the tips of its first visit closed, and the row of the member of that name.
	static T ChurchRow<T>(string name) where T : ChurchContentBase
	{
		SingletonBehaviour<FacilityManager>.Instance.Find<ChurchFacility>().OnTap(true);
		T row = null;
		RunUntil(() =>
		{
			foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating))
				tip.OnCloseButtonClicked();
			row = Object.FindObjectsOfType<T>().FirstOrDefault(r => r.avatarModel != null && r.avatarModel.name == name);
			return row != null;
		}, "the church lists " + name);
		return row;
	}

	[Fact]
	public void SingleMemberSearchesAtChurchAndProposes()
	{
		ReadyIngame();
		// Edmund, single, is offered to be matched; the search finds Gideon and Iris.
		ChurchRow<ChurchNotApproach>("Edmund").OnArrangedMarriageButton();
		var list = Open<ChurchListView>();
		Sent("=> Get /api/avatars/search/suggest");
		list.OnSearchButton();
		Open<ChurchSearchView>().OnSearchButton();
		Assert.Contains("gender=1", Sent("=> Get /api/avatars/search?"));
		ChurchSearchResult iris = null;
		RunUntil(() => (iris = Object.FindObjectsOfType<ChurchSearchResult>().FirstOrDefault(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == "Iris"))) != null,
			"the search lists Iris");
		Assert.Equal(2, Object.FindObjectsOfType<ChurchSearchResult>().Length);
		iris.OnArrangedMarriageButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Assert.Contains("to_avatar_id=354", Sent("=> Post /api/avatars/401/sent_proposal"));
		// Its notice closed, the church shows Edmund's row as approaching Iris.
		Open<ProposeRequestSuccessWindow>().Close();
		ChurchApproaching approaching = null;
		RunUntil(() => (approaching = Object.FindObjectsOfType<ChurchApproaching>().FirstOrDefault(r => r.avatarModel.name == "Edmund")) != null, "Edmund's row is approaching");
		Assert.Empty(Exceptions);
	}
}
