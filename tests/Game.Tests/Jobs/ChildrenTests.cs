using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs of the children: a baby, retiring and inheriting, the nursery, school and university, and the gene reference,
/// each from its entry.
/// </summary>
public class ChildrenTests : SceneTest
{
	static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// Runs frames until done, the user closing the tips of each first visit.
	static void PastTips(System.Func<bool> done, string what, double seconds = 20)
	{
		RunUntil(() => CloseTips() && done(), what, seconds);
	}

	// The item of that component type that shows the name, once it is there.
	static T Item<T>(string name) where T : Component
	{
		System.Func<T> item = () => Object.FindObjectsOfType<T>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == name));
		PastTips(() => item() != null, "an item shows " + name);
		return item();
	}

	// The window open on top, once it has appeared.
	static T Window<T>() where T : BaseUI
	{
		PastTips(() => Object.FindObjectsOfType<T>().Any(w => w.IsOpen && !w.IsAnimating), typeof(T).Name + " is open");
		return Object.FindObjectsOfType<T>().Last(w => w.IsOpen);
	}

	// Runs frames until done, the user tapping each cut-in (and tip) away once it may close.
	static void TapThroughCutins(System.Func<bool> done, string what)
	{
		PastTips(() =>
		{
			foreach (var cutin in Object.FindObjectsOfType<CutinWindowBase>().Where(w => w.IsOpen && !w.IsAnimating))
				cutin.Close();
			return done();
		}, what);
	}

	// A member's view from the house's list.
	static AvatarOperationMyHouseWidget OpenMember(string name)
	{
		SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
		Item<AvatarListItem>(name).AvatarListItemsTap();
		return Find<AvatarOperationMyHouseWidget>();
	}

	[Fact]
	public void GeneReferenceShowsEachTabsTraits()
	{
		// The settings' gene button moves on to the DNAReference scene, which opens on the face tab.
		ReadyIngame();
		Find<IngameMenuWidget>().OnSettingButtonClicked();
		RunUntil(() => Find<SettingView>() != null, "the settings are shown");
		Find<SettingView>().OnDnaButtonClicked();
		RunUntil(() => SceneController.Current is DNAReferenceController && SceneController.Current.Loaded, "the DNAReference scene is loaded", 30);
		System.Func<Model.MstAvatarTrait.Categories[]> shown = () => Object.FindObjectsOfType<DNATrait>().Select(t => t.MstData.Category).Distinct().ToArray();
		Assert.Equal(new[] { Model.MstAvatarTrait.Categories.Face }, shown());

		// The mouth tab, then the eye tab, each shows its own category's traits.
		var reference = Find<DNAReference>();
		foreach (var tab in new[] { Model.MstAvatarTrait.Categories.Mouth, Model.MstAvatarTrait.Categories.Eye })
		{
			var field = typeof(DNACommon).GetField(tab.ToString().ToLower() + "Button", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			((DNATabButton)field.GetValue(reference)).OnSelect();
			Engine.Frame();
			Assert.Equal(new[] { tab }, shown());
		}
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void ChildGoesToSchoolAndGraduatesAndAnAdultPassesUniversity()
	{
		// A player of rank 3 (the university opens from there); the tip of the rank reached is closed as it comes.
		using (new ServedUser(u =>
		{
			u["user"]["status"]["mstRankId"] = 3;
			u["user"]["status"]["rankPoint"] = 300;
		}))
		{
			StartScene("Ingame");
			PastTips(() => IngameController.Instance != null && IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1, "the town is ready", 60);
		}
		// The school lists who may attend; the user picks Cedric.
		Find<SchoolFacility>().OnTap(true);
		SchoolAvatarItem cedric = null;
		RunUntil(() => (cedric = Object.FindObjectsOfType<SchoolAvatarItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Cedric"))) != null, "the school lists Cedric");
		cedric.AvatarListItemsTap();
		var select = Find<SchoolSelectView>();
		Engine.Frame();

		// Each skill's button shows its own course; fishing's is taken.
		var price = select.transform.Find("money").GetComponent<UILabel>();
		select.OnSmithingButton();
		Assert.Equal("180", price.text);
		select.OnFishingButton();
		Assert.Equal("120", price.text);
		var money = Game.User.Money;
		select.OnGoSchool();
		RunUntil(() => Requests.Contains("Delete /api/school/graduate?avatar_id=3"), "Cedric goes to school and graduates");
		Assert.Contains("Post /api/school/attend?avatar_id=3&mst_skill_curriculum_id=21", Requests);
		Assert.Equal(money - 120, Game.User.Money);
		RunUntil(() => Game.User.Avatars.FindByID(3).skill.fishingPoint > 0, "Cedric's fishing is raised");

		// The university lists Daphne; she sits the exam of its one college, paid in coins.
		var university = FarmRoot.FixedObjects.GetUniversity();
		var daphne = Game.User.Avatars.FindByID(301);
		university.OnTap(true);
		Item<UniversityAvatarItem>("Daphne").OnAvatarSelect();
		var colleges = Window<SelectUniversityView>();
		PastTips(() => Object.FindObjectsOfType<SelectUniversityItem>().Any(), "the colleges are listed");
		Object.FindObjectsOfType<SelectUniversityItem>().Single(i => i.MstUniversity.Id == 301).OnTap();
		money = Game.User.Money;
		colleges.OnExaminationButton();
		Window<ButlerUseMoneyWindow>().OnOKButtonClicked();
		RunUntil(() => IngameController.Instance.Universities.ExistEntryingAvatar(daphne), "Daphne sits the exam");
		Assert.Contains("Post /api/universities/301/entry?avatar_id=301", Requests);
		Assert.Equal(money - 500, Game.User.Money);

		// Tapped, the entrant shows her rank and her gift: the bread, given, raises her intelligence.
		Item<UniversityAvatarItem>("Daphne").OnAvatarSelect();
		Window<UniversityEntryView>();
		RunUntil(() => Requests.Contains("Get /api/universities/latest_ranks?entry_ids[]=301"), "her rank is asked");
		PastTips(() => Find<UniversityGiftItem>() != null, "her gift is listed");
		Find<UniversityGiftItem>().OnTap();
		Find<UniversityGift>().OnGift();
		RunUntil(() => daphne.ability.intelligence == 15, "the gift is given");
		Assert.Contains("Patch /api/university_entries/301/gift?gift_id=301", Requests);
		var window = Find<UniversityWindow>();
		window.Close();
		RunUntil(() => window == null, "the university's window is closed");

		// Days later (the term judged, ended): the university, tapped, gives her pass and she graduates; a tap receives her report.
		using (new ServedAnswer("api/universities.GET.json", @"[{ ""id"": 301, ""mstUniversityId"": 301, ""annualNumber"": 1, ""entryStartAt"": ""{now-5d}"",
			""entryEndAt"": ""{now-4d}"", ""enrollAt"": ""{now-3d}"", ""graduateAt"": ""{now-1h}"", ""batchEndedAt"": ""{now-3d}"", ""entryCount"": 4,
			""enrolledCount"": 3, ""entries"": [{ ""id"": 301, ""avatarId"": 301, ""lastConcentration"": 80, ""lastConcentratedAt"": ""{now-4d}"",
			""concentrationDecayMultiplier"": 1.0, ""rank"": 1, ""accepted"": true }] }]"))
		{
			university.OnTap(true);
			TapThroughCutins(() => Requests.Contains("Delete /api/university_entries/301/confirm"), "the exam is judged");
		}
		TapThroughCutins(() => daphne.universityDegree != null && daphne.universityDegree.state == UniversityDegreeModel.State.Graduated, "Daphne graduates");
		university.OnTap(true);
		Window<UniversityReportWindow>();
		Assert.Contains("Patch /api/universities/301/avatars/301/receive", Requests);
		Assert.Equal(22, daphne.ability.intelligence);
		Assert.Equal(UniversityDegreeModel.State.Received, daphne.universityDegree.state);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MembersRetireAnHeirInheritsAndAChildIsAdopted()
	{
		// Edmund, not the head, retires: the confirmation shows the family's skills before and after, in stars.
		ReadyIngame();
		OpenMember("Edmund").OnRetireButtonClick();
		var confirm = Window<RetireConfirmWindow>();
		Assert.Equal(9, confirm.GetComponentsInChildren<RetireSkillItem>().Length);
		Assert.Equal(18, confirm.GetComponentsInChildren<SkillStars>().Length);
		confirm.OnOKButton();
		TapThroughCutins(() => Requests.Contains("Patch /api/avatars/401/retire") && Game.User.Avatars.FindByID(401) == null, "Edmund retires");
		TapThroughCutins(() => Object.FindObjectsOfType<WindowUI>().All(w => !w.IsOpen), "the windows close");

		// Arthur, the head, retires and Daphne inherits.
		OpenMember("Arthur").OnRetireButtonClick();
		Window<RetireConfirmWindow>().OnOKButton();
		Item<InheritAvatarItem>("Daphne").OnInheritButton();
		Window<ConfirmWindow>().OnOKButtonClicked();
		TapThroughCutins(() => Game.User.Avatars.FamilyHead.id == 301 && Object.FindObjectsOfType<CutinWindowBase>().Length == 0, "the heir inherits");
		Assert.Contains("Put /api/avatars/301/inherit", Requests);
		TapThroughCutins(() => Object.FindObjectsOfType<WindowUI>().All(w => !w.IsOpen), "the windows close");

		// The house has room: its list offers a child to adopt.
		SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
		RunUntil(() => Find<AdoptedChildButton>() != null, "the house offers adoption");
		Find<AdoptedChildButton>().onButtonClicked();
		Item<AdoptedChildItem>("Jasper").OnAdoptedChildButton();
		Window<ConfirmWindow>().OnOKButtonClicked();
		TapThroughCutins(() => Game.User.Avatars.FindByID(314) != null && Object.FindObjectsOfType<CutinWindowBase>().Length == 0, "Jasper is adopted");
		Assert.Equal(AvatarModel.Origin.Adopted, Game.User.Avatars.FindByID(314).origin);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void NurseryReportIsReceivedChildrenPlayATutorComesAndPraiseIsRewarded()
	{
		// A player of rank 13 (the nursery's maid comes from there), short of level 5 by more than the report and the
		// praise give.
		using (new ServedUser(u =>
		{
			u["user"]["status"]["mstRankId"] = 13;
			u["user"]["status"]["rankPoint"] = 512000;
			u["user"]["status"]["expPoint"] = 40;
		}))
		{
			// The town loads, given as long as ReadyIngame gives it (the load alone passes 20 s on a slow machine); the tips
			// of the rank reached (the maid's, who walks in, and the university's) are closed as they come, and the first
			// polling is answered after them.
			StartScene("Ingame");
			PastTips(() => IngameController.Instance != null && IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1, "the town is ready", 60);
		}

		// The tutor's report on Cedric waits at the nursery: a tap receives it.
		var nursery = Find<NurseryFacility>();
		nursery.OnTap(true);
		Window<NurseryReportWindow>().Close();
		RunUntil(() => Object.FindObjectsOfType<NurseryReportWindow>().Length == 0, "the report is closed");
		Assert.Contains("Patch /api/nursery/reports/receive?nursery_facility_student_ids[]=301", Requests);

		// The next tap lists the children; the eldest, Cedric, is chosen first, and the user adds Flora.
		nursery.OnTap(true);
		var select = Window<AvatarSelectWindow>();
		Item<AvatarSelectItem>("Flora").OnTap();
		select.OnDecideButton();
		RunUntil(() => Requests.Count(r => r.StartsWith("Patch /api/nursery/play")) == 2, "the children play");
		Assert.Contains("Patch /api/nursery/play?avatar_id=3", Requests);
		Assert.Contains("Patch /api/nursery/play?avatar_id=501", Requests);

		// The maid calls a tutor: the first one is free, for the short lesson.
		nursery.MaidAvatar.OnTap(true);
		Window<TutorSelectWindow>().GetComponentsInChildren<TutorSelectItem>().First().OnAskButton();
		Window<TutorSetPeriodView>().OnShortHourClicked();
		Window<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => nursery.ExistTutor, "the tutor comes");
		Assert.Contains("Post /api/tutor?hour=1&category=0", Requests);

		// The praise board lists the praise from friends; its rewards are received at once.
		var intelligence = Game.User.Avatars.FindByID(3).ability.intelligence;
		nursery.GetComponentInChildren<NurseryPraiseBoard>().OnTap(true);
		var praise = Window<NurseryPraiseView>();
		RunUntil(() => praise.GetComponentInChildren<NurseryPraiseUnreceivedListItem>() != null, "the praise is listed");
		praise.GetComponentInChildren<NurseryPraiseUnreceivedContents>().OnBulkReceiveButtonClicked();
		var rewards = Window<NurseryPraiseBulkRewardsWindow>();
		RunUntil(() => rewards.GetComponentInChildren<NurseryPraiseRewardListItem>() != null, "the rewards are shown");
		rewards.OnReceiveButtonClicked();
		Assert.Contains("Post /api/nursery_praise_summaries/receive_reward?nursery_praise_summary_ids[]=301", Requests);
		Assert.Equal(intelligence + 1, Game.User.Avatars.FindByID(3).ability.intelligence);
		Assert.Empty(Exceptions);
	}

	// The butler's menu: a prayer for a child, for the first couple listed, Arthur and Beatrice.
	static void PrayForAChild()
	{
		Find<TeacherButler>().Control.OnTap(true);
		PastTips(() => Object.FindObjectsOfType<ButlerMenuButton>().Length == 5, "the butler's menu is shown");
		Object.FindObjectsOfType<ButlerMenuButton>().Single(b => b.name.EndsWith("_" + ((int)ButlerMenuButton.Type.ConceptionPray).ToString("000"))).OnClick();
		var couples = Window<MarriedCoupleSelectWindow>();
		Item<MarriedCoupleSelectItem>("Arthur");
		couples.OnDecideButton();
	}

	[Fact]
	public void CoupleHasABabyPaidWithCrystals()
	{
		ReadyIngame();
		PrayForAChild();
		var crystal = Game.User.Crystal;
		Window<UseDiamondWindow>().OnOKButtonClicked();
		// The couple walks to the church first (some 500 frames), then the request goes out.
		RunUntil(() => Game.User.Avatars.FindByID(313) != null, "the baby is born", 60);
		Assert.Contains("Post /api/avatars/2/children?crystal=10", Requests);
		Assert.Equal(crystal - 10, Game.User.Crystal);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void WithTooFewCrystalsThePrayerOpensTheCrystalWindow()
	{
		using (new ServedUser(u => u["user"]["status"]["crystal"] = 5))
			ReadyIngame();
		PrayForAChild();
		Window<UseDiamondWindow>().OnOKButtonClicked();
		Window<CrystalChargeWindow>();
		Assert.DoesNotContain("Post /api/avatars/2/children", Requests);
		Assert.Equal(5, Game.User.Crystal);
		Assert.Empty(Exceptions);
	}
}
