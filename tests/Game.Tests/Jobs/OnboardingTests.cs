using Xunit;

/// <summary>
/// Onboarding and title jobs: terms, prologue, head avatar, tutorial, device transfer, title settings.
/// Each starts the game's own load (sign-in, master and user data) and goes on from the step its window calls.
/// </summary>
public class OnboardingTests
{
	[Fact]
	public void AgreeingToTheTermsIsKeptOnTheUser()
	{
		GameHarness.LoadGame();
		GameHarness.Await(Game.User.AgreeToTerms());
		Assert.True(Game.User.AgreedToTerms);
	}

	[Fact]
	public void PrologueEndTellsTheServerTheNextState()
	{
		GameHarness.LoadGame();
		GameHarness.Await(TutorialModel.NextState());
	}

	[Fact]
	public void CreatingTheFamilyHeadGivesTheChosenCandidateTheUsersName()
	{
		GameHarness.LoadGame();
		GameHarness.Await(TutorialModel.CheckNickname("Edmund"));
		var candidates = GameHarness.Await(TutorialModel.HeadAvatarCandidates(AvatarModel.Gender.Male));
		var family = GameHarness.Await(TutorialModel.CreateAvatars(0, "Edmund"));
		Assert.Equal(candidates[0].name, family[0].name);
		Assert.True(family[0].id.HasValue);
	}

	[Fact]
	public void TutorialMarriageShowsCandidatesAtRankEightAndCreatesTheSpouse()
	{
		GameHarness.LoadGame();
		var candidates = GameHarness.Await(TutorialModel.SpouseAvatarCandidates());
		Assert.All(candidates, c => Assert.Equal(8, c.rankLevel));
		var spouse = GameHarness.Await(TutorialModel.CreateSpouseAvatars(1));
		Assert.Equal(candidates[1].name, spouse.name);
		GameHarness.Await(TutorialModel.AuntMarriage(spouse));
	}

	[Fact]
	public void DeviceTransferLinksWithTheCodesTheOldDeviceShowed()
	{
		GameHarness.LoadGame();
		GameHarness.Await(SettingModel.LinkingCode());
		var linked = false;
		string conflict = null;
		Api.GameApi.LinkDevice(ModelChangeData.LinkingData.changeCode, ModelChangeData.LinkingData.passCode,
			() => linked = true, message => conflict = message);
		GameHarness.RunUntil(() => linked || conflict != null, 5000);
		Assert.True(linked, conflict);
	}

	[Fact]
	public void TitleSettingsClearTheBundleCacheAndTheAdminGestureIsLetIn()
	{
		GameHarness.Start();
		AppConfig.Environment.Default = AppEnvironment.Option.Local;
		GameHarness.Await(Game.UpdateAppEnvironment());
		var loader = SingletonBehaviour<AssetBundleLoader>.Instance;
		var progress = loader.Initialize();
		GameHarness.RunUntil(() => progress.IsDone, 5000);
		loader.UpdateCache("icons/item");
		GameHarness.RunUntil(() => loader.IsCacheExists("icons/item"), 5000);

		GameHarness.Await(loader.ClearCache());
		Assert.False(loader.IsCacheExists("icons/item"));

		GameHarness.Await(Api.GameApi.Authenticate().Done(ServerApi.SetAccessToken), 5000);
		Assert.True(GameHarness.Await(Game.CheckAccess()));
	}
}
