using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 33 to 39, the family's members and their marriages, each from its entry in the town.</summary>
public class MarriageTests : SceneTest
{
	// Runs until a request that starts so ("Patch /api/avatars/1") has gone out; returns it.
	string Sent(string request)
	{
		Until(() => Requests.Any(s => s.StartsWith(request)), request);
		return Requests.Last(s => s.StartsWith(request));
	}

	// The windows that the test has used (a window closed stays a while, hidden or fading, then is destroyed).
	readonly HashSet<Component> used = new HashSet<Component>();

	// The last opened of its class that is open and not used yet, once the tips are closed.
	T Open<T>(string prefab = null) where T : Component
	{
		T found = null;
		Until(() =>
		{
			found = Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy && !used.Contains(c) && (prefab == null || c.name == prefab + "(Clone)"));
			return found != null && !(found is BaseUI && ((BaseUI)(Component)found).IsAnimating) && used.Add(found);
		}, (prefab ?? typeof(T).Name) + " is open");
		return found;
	}

	// RunUntil with the tips closed, its failure telling the windows open and the exceptions logged.
	void Until(System.Func<bool> done, string what)
	{
		try {
			RunUntil(() => { CloseTips(); return done(); }, what);
		} catch (Xunit.Sdk.XunitException e) {
			throw new Xunit.Sdk.XunitException(e.Message + " [" + string.Join("; ", Object.FindObjectsOfType<BaseUI>()
				.Where(w => w.gameObject.activeInHierarchy).Select(w => w.name)) + "] " + string.Join("\n", Exceptions));
		}
	}

	// A cut-in tapped away once it has played (for a second: a tap before that is dropped).
	void Dismiss(string cutin)
	{
		var window = Open<CutinWindowBase>(cutin);
		var shown = Time.time;
		RunUntil(() => Time.time > shown + 1, cutin + " has played");
		window.Close();
	}

	// The house tapped, the tips of its first visit closed, and the member of that name picked from its list.
	AvatarWidgetView OpenMember(string name)
	{
		SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
		AvatarListItem member = null;
		Until(() => (member = Object.FindObjectsOfType<AvatarListItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == name))) != null,
			"the house lists " + name);
		member.AvatarListItemsTap();
		return Open<AvatarWidgetView>();
	}

	[Fact]
	public void MemberUsesAPowerUpItemAndAChildIsRenamed()
	{
		ReadyIngame();
		var arthur = Game.User.Avatars.FindByID(1);
		var vitality = arthur.ability.vitality;
		OpenMember("Arthur");
		Open<AvatarAbilityWidget>().OnUseItemButton();
		var items = Open<UsePowerUpItemWindow>();
		items.OnAbilityTab();
		RunUntil(() => Object.FindObjectsOfType<UseAvatarPowerUpItem>().Any(), "the items are listed");
		var tonic = Object.FindObjectsOfType<UseAvatarPowerUpItem>().Single(i => i.Model.mstItemId == 300);
		tonic.OnUseAvatarPowerUpItem();
		items.OnUseButton();
		Open<AttentionConfirmWindow>().OnOKButtonClicked();
		Sent("Patch /api/avatars/1/power_up?mst_item_id=300");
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
		Assert.Equal("Patch /api/avatars/3?name=Cedric+II", Sent("Patch /api/avatars/3?"));
		RunUntil(() => cedric.name == "Cedric II", "Cedric is renamed");
		Assert.Empty(Exceptions);
	}

	// The church tapped (unless its window is open), the tips closed, and the row of the member of that name.
	T ChurchRow<T>(string name) where T : ChurchContentBase
	{
		if (!Object.FindObjectsOfType<ChurchView>().Any(v => v.gameObject.activeInHierarchy))
			SingletonBehaviour<FacilityManager>.Instance.Find<ChurchFacility>().OnTap(true);
		T row = null;
		Until(() => (row = Object.FindObjectsOfType<T>().FirstOrDefault(r => r.avatarModel != null && r.avatarModel.name == name)) != null,
			"the church lists " + name);
		return row;
	}

	[Fact]
	public void SingleMemberSearchesAtChurchAndProposes()
	{
		ReadyIngame();
		// Edmund, single, is offered to be matched; the search finds Gideon and Iris.
		ChurchRow<ChurchNotApproach>("Edmund").OnArrangedMarriageButton();
		var list = Open<ChurchListView>();
		Sent("Get /api/avatars/search/suggest");
		list.OnSearchButton();
		Open<ChurchSearchView>().OnSearchButton();
		Assert.Contains("gender=1", Sent("Get /api/avatars/search?"));
		ChurchSearchResult iris = null;
		RunUntil(() => (iris = Object.FindObjectsOfType<ChurchSearchResult>().FirstOrDefault(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == "Iris"))) != null,
			"the search lists Iris");
		Assert.Equal(2, Object.FindObjectsOfType<ChurchSearchResult>().Length);
		iris.OnArrangedMarriageButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Assert.Contains("to_avatar_id=354", Sent("Post /api/avatars/401/sent_proposal"));
		// Its notice closed, the church shows Edmund's row as approaching Iris.
		Open<ProposeRequestSuccessWindow>().Close();
		ChurchApproaching approaching = null;
		RunUntil(() => (approaching = Object.FindObjectsOfType<ChurchApproaching>().FirstOrDefault(r => r.avatarModel.name == "Edmund")) != null, "Edmund's row is approaching");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void SingleMemberListsTheConfirmedSinglesOfTheOtherGender()
	{
		ReadyIngame();
		// Edmund, a man, ticks the confirmed singles at church: women (gender 1) are asked for, as in the search. (The
		// tick's blank icon starts shown, so the first tap clears it and the second ticks it.)
		ChurchRow<ChurchNotApproach>("Edmund").OnArrangedMarriageButton();
		var list = Open<ChurchListView>();
		list.OnClarifiedButton();
		list.OnClarifiedButton();
		Assert.Contains("gender=1", Sent("Get /api/avatars/search/clarified_singles?"));
	}

	[Fact]
	public void ProposalsAreFollowedUpAtChurch()
	{
		ReadyIngame();
		// Iris has said yes to Edmund's proposal (job 35's): the church, opened, plays their wedding and sends it; she joins.
		var proposals = JArray.Parse(File.ReadAllText(Path.Combine(GameHarness.ServerData, "api", "avatars", "proposals.json")));
		var accepted = JObject.Parse(File.ReadAllText(Path.Combine(GameHarness.ServerData, "api", "avatars", "401", "sent_proposal.POST.json")));
		accepted["state"] = "Accepted";
		proposals.Add(accepted);
		using (new ServedAnswer("api/avatars/proposals.GET.json", proposals.ToString()))
		{
			SingletonBehaviour<FacilityManager>.Instance.Find<ChurchFacility>().OnTap(true);
			Dismiss("CutinProposeSuccess");
			Dismiss("CutinMarriage");
			Sent("Delete /api/avatars/401/sent_proposal/wedded");
		}
		var edmund = Game.User.Avatars.FindByID(401);
		RunUntil(() => edmund.spouseId == 354 && Game.User.Avatars.FindByID(354) != null, "Iris joins the family");

		// Hal gives up his proposal without paying: it costs him a point of charm.
		var hal = Game.User.Avatars.FindByID(322);
		var charm = hal.ability.charm;
		ChurchRow<ChurchApproaching>("Hal").OnApproachingButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Open<ProposeCancelWindow>().OnCancelButton();
		Sent("Delete /api/avatars/322/sent_proposal/cancel");
		RunUntil(() => hal.ability.charm == charm - 1, "Hal's charm drops");

		// Gwen's partner hesitates: a ring given, he is asked again and says no: her heart broken, she is cheered up.
		ChurchRow<ChurchApproaching>("Gwen").OnApproachingButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Open<ChurchSelectRingWindow>().OnRingButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Sent("Patch /api/avatars/321/sent_proposal/retry");
		Dismiss("CutinProposeFail");
		ChurchNotApproach heartBroken = null;
		RunUntil(() => (heartBroken = Object.FindObjectsOfType<ChurchNotApproach>().FirstOrDefault(r => r.avatarModel.name == "Gwen")) != null, "Gwen's heart is broken");
		var exp = Game.User.ExpPoint;
		heartBroken.OnHeartBrokenButton();
		Sent("Delete /api/avatars/321/sent_proposal/cheer_up");
		RunUntil(() => Game.User.ExpPoint == exp + 10, "the cheering up brings exp");
		// The served level (4) lags its exp (70: level 5 by the level table), so the exp brings a level-up.
		Dismiss("CutinLevelUp");
		// Level 5's tip (moving facilities) closed, the level-up ends: a sequence started while it runs would wait for good.
		Until(() => !SingletonBehaviour<SequenceManager>.Instance.IsStarted, "the level-up ends");

		// Daphne's partner hesitates as well, and says yes: the wedding's cut-ins play, her husband joins the family.
		ChurchRow<ChurchApproaching>("Daphne").OnApproachingButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Open<ChurchSelectRingWindow>().OnRingButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Sent("Patch /api/avatars/301/sent_proposal/retry");
		Dismiss("CutinProposeSuccess");
		Dismiss("CutinMarriage");
		var daphne = Game.User.Avatars.FindByID(301);
		RunUntil(() => daphne.spouseId == 351 && Game.User.Avatars.FindByID(351) != null, "Daphne's husband joins");
		Assert.Empty(Exceptions);
	}

	// The offer of the avatar of that name in the list of offers.
	OfferAvatarItem Offer(string name)
	{
		OfferAvatarItem offer = null;
		RunUntil(() => (offer = Object.FindObjectsOfType<OfferAvatarItem>().FirstOrDefault(o => o.GetComponentsInChildren<UILabel>().Any(l => l.text == name))) != null, "the offers list " + name);
		return offer;
	}

	[Fact]
	public void ALinkProposesAndOffersAreAnsweredFromTheMarriageMenu()
	{
		ReadyIngame();
		// A marriage link to Iris opened while the game is in the background: back, it finds her, and Edmund proposes to her.
		var iris = JArray.Parse(File.ReadAllText(Path.Combine(GameHarness.ServerData, "api", "avatars", "search.json"))).Single(a => (int)a["id"] == 354);
		using (new ServedAnswer("api/avatars/code_search.GET.json", iris.ToString()))
		{
			Engine.Pause(true);
			URLSchemeHandler.OnOpenURL(new System.Uri("town://marriage/IRIS0354"));
			Engine.Pause(false);
			Assert.Equal("Get /api/avatars/code_search?code=IRIS0354", Sent("Get /api/avatars/code_search"));
			Open<AvatarConfirmWindow>().OnOKButtonClicked();
		}
		Open<AvatarOperationURLProposalWidget>().OnSendProposal();
		AvatarOperationSendProposal edmund = null;
		Until(() => (edmund = Object.FindObjectsOfType<SendProposalAvatarSelectItem>().Where(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Edmund"))
			.Select(i => i.GetComponentInChildren<AvatarOperationSendProposal>()).FirstOrDefault()) != null, "Edmund may propose");
		edmund.OnSendProposal();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Assert.Contains("to_avatar_id=354", Sent("Post /api/avatars/401/sent_proposal"));
		Open<ProposeRequestSuccessWindow>().Close();

		var daphne = Game.User.Avatars.FindByID(301);
		OpenMember("Daphne");
		Open<AvatarOperationMyHouseWidget>().OnMarriageButtonClick();
		// She looks for a partner, and her marriage link's picture shows her skills.
		var menu = Open<AvatarMarriageMenuView>();
		menu.OnMarriageActivityButtonClick();
		Sent("Patch /api/avatars/301/marriage_activation");
		RunUntil(() => daphne.marriageActivity, "her marriage activity is on");
		menu.OnCopyURLButtonClick();
		Sent("Get /api/avatars/301/marriage_url");
		var picture = Open<MarriagePictureConfirmWindow>();
		Assert.Equal(9, picture.GetComponentsInChildren<MarriagePictureSkillItem>().Length);
		picture.Close();

		// Her offers: Felix's is refused, Gideon's (listed as the refusal reloads them) accepted: she marries into his family.
		menu.OnMarriageOfferButtonClick();
		Sent("Get /api/avatars/301/received_proposals/friends");
		Offer("Felix").OnRefuseButton();
		Open<ProposeRejectWindow>().OnOKButtonClicked();
		Sent("Patch /api/avatars/301/received_proposals/reject");
		Offer("Gideon").OnAcceptButton();
		Open<ConfirmWindow>("ProposeAcceptWindow").OnOKButtonClicked();
		Assert.Contains("from_avatar_id=353", Sent("Patch /api/avatars/301/received_proposals/accept"));
		Dismiss("CutinMarry");
		RunUntil(() => Game.User.Avatars.FindByID(301) == null, "Daphne leaves the family");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MemberChangesClothesAndSomeAreDonated()
	{
		ReadyIngame();
		// Arthur's clothes: his own and work clothes are listed; the work clothes in their one colour are decided.
		var arthur = Game.User.Avatars.FindByID(1);
		OpenMember("Arthur");
		Open<AvatarOperationMyHouseWidget>().OnChangeClothesButtonClick();
		var clothes = Open<ChangeClothesView>();
		ChangeClothesItem[] items = null;
		Until(() => (items = Object.FindObjectsOfType<ChangeClothesItem>().Where(i => i.CostumeItem != null).ToArray()).Length == 2, "his clothes are listed");
		clothes.OnTapItem(items.Single(i => i.CostumeItem.MstCostume.Id == 3));
		Open<CostumeColorPickerItem>().OnTap();
		clothes.OnDecidedButton();
		Assert.Contains("mst_costume_id=3", Sent("Patch /api/costumes/change"));
		RunUntil(() => arthur.costume.Mst.Id == 3, "Arthur wears work clothes");

		// The costume donation in the town: one of the work clothes is given for exp.
		Object.FindObjectsOfType<CostumeDonation>().Single().OnTap(true);
		var donation = Open<CostumeDonationView>();
		var exp = Game.User.ExpPoint;
		Until(() => Object.FindObjectsOfType<CostumeDonationListItem>().Any(i => i.CostumeItemModel != null), "the clothes to give are listed");
		Object.FindObjectsOfType<CostumeDonationListItem>().Single(i => i.CostumeItemModel != null && i.CostumeItemModel.MstCostume.Id == 3).OnTap();
		Open<CostumeColorPickerItem>().OnTap();
		donation.OnMinusButtonClicked(0);
		donation.OnDonateButtonClicked();
		Open<CostumeDonationConfirmWindow>().OnOKButton();
		Assert.Contains("amount=1", Sent("Post /api/costume_donations"));
		RunUntil(() => Game.User.ExpPoint == exp + 1, "the gift brings exp");

		// The other one's colour picked, then the clothes long-pressed for their detail: the pick is gone, so it is asked for again.
		CostumeDonationListItem given = null;
		Until(() => (given = Object.FindObjectsOfType<CostumeDonationListItem>().SingleOrDefault(i => i.CostumeItemModel != null && i.CostumeItemModel.MstCostume.Id == 3)) != null, "the clothes are listed again");
		given.OnTap();
		Open<CostumeColorPickerItem>().OnTap();
		given.OnLongPressEvent(1f);
		donation.OnDonateButtonClicked();
		Assert.Equal("CostumeDonationView.Error.Message", Open<ConfirmWindow>().DescriptionLabel.text);
		Assert.Single(Requests, r => r.StartsWith("Post /api/costume_donations"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FriendBroughtOnScheduleMarriesTheMember()
	{
		ReadyIngame();
		// Daphne's schedule has come due: a friend is brought, Quentin picked and proposed to with the plain ring.
		var daphne = Game.User.Avatars.FindByID(301);
		OpenMember("Daphne");
		Open<AvatarOperationMyHouseWidget>().OnBringFriendButtonClick();
		Open<AvatarConfirmWindow>().OnOKButtonClicked();
		Sent("Get /api/npc_spouse_schedules/301/candidates");
		BringFriendItem quentin = null;
		Until(() => (quentin = Object.FindObjectsOfType<BringFriendItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Quentin"))) != null, "Quentin is a candidate");
		quentin.OnProposalButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Open<SelectRingWindow>().OnRingButton();
		Sent("Post /api/npc_spouse_schedules/301/propose");
		Dismiss("CutinProposeSuccess");
		Dismiss("CutinMarriage");
		RunUntil(() => daphne.spouseId == 312 && Game.User.Avatars.FindByID(312) != null, "Quentin joins the family");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void ButlerBringsAFianceAndExpandsTheHouse()
	{
		ReadyIngame();
		// The butler tapped, his menu: the house's bonus room taken for its first, free term.
		var butler = Object.FindObjectsOfType<TeacherButler>().Single();
		var capacity = Game.User.HouseCapacityWithBonus;
		butler.Control.extraTapTrigger(true, butler.Control);
		ButlerMenuButton[] buttons = null;
		Until(() => (buttons = Object.FindObjectsOfType<ButlerMenuButton>()).Length == 5, "the butler's menu");
		buttons.Single(b => b.name.EndsWith("_002")).OnClick();
		AvatarPeriodItem term = null;
		Until(() => (term = Object.FindObjectsOfType<AvatarPeriodItem>().SingleOrDefault()) != null, "the terms are offered");
		term.OnClicked();
		Open<ConfirmWindow>().OnOKButtonClicked();
		Sent("Patch /api/bonus_expansions/house_bonus_expand");
		RunUntil(() => Game.User.HouseCapacityWithBonus == capacity + 2, "the house takes two more");

		// Again the butler, his menu closed before, its fiancé button: Edmund picked, the butler paid, Olive proposed to.
		Open<AvatarListWindow>().Close();
		var menu = Object.FindObjectsOfType<ButlerMenuWindow>().Single();
		RunUntil(() => menu == null, "the butler's menu is closed");
		butler.Control.extraTapTrigger(true, butler.Control);
		Until(() => (buttons = Object.FindObjectsOfType<ButlerMenuButton>().Where(b => b.gameObject.activeInHierarchy).ToArray()).Length == 5, "the butler's menu");
		buttons.Single(b => b.name.EndsWith("_000")).OnClick();
		AvatarSelectItem edmund = null;
		Until(() => (edmund = Object.FindObjectsOfType<AvatarSelectItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Edmund"))) != null, "Edmund can be picked");
		edmund.OnTap();
		var select = Open<AvatarSelectWindow>();
		select.OnDecideButton();
		Assert.Equal(new long?[] { 401 }, ((List<AvatarModel>)typeof(AvatarSelectWindow).GetField("selectAvatars", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(select)).Select(a => (long?)a.id));
		Open<ButlerUseCrystalWindow>().OnOKButtonClicked();
		Sent("Patch /api/avatars/fiance/candidates");
		ButlerBringFriendItem olive = null;
		Until(() => (olive = Object.FindObjectsOfType<ButlerBringFriendItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Olive"))) != null, "Olive is a candidate");
		olive.OnProposalButton();
		Open<ProposeApproachWindow>().OnOKButtonClicked();
		Open<ButlerBringFriendSelectRingWindow>().OnRingButton();
		Assert.Equal("Post /api/avatars/fiance/propose?avatar_id=401&hash_code=f301a", Sent("Post /api/avatars/fiance/propose"));
		Dismiss("CutinProposeSuccess");
		Dismiss("CutinMarriage");
		var edmundModel = Game.User.Avatars.FindByID(401);
		RunUntil(() => edmundModel.spouseId == 311 && Game.User.Avatars.FindByID(311) != null, "Olive marries Edmund");
		Assert.Empty(Exceptions);
	}
}
