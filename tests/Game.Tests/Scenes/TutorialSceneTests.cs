using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of a new player, each from its entry: the terms, the prologue, the family head, the town's tutorial. The
/// server stand-in serves the player's state as the real server holds it at that point (ServedUser).
/// </summary>
public class TutorialSceneTests : SceneTest, System.IDisposable
{
	// The requests that the server stand-in got, as "POST /api/tutorials/create_avatars head_avatar_num=1&user_name=Edmund".
	readonly List<string> received = new List<string>();

	public TutorialSceneTests()
	{
		GameHarness.Server.Received += Receive;
	}

	void System.IDisposable.Dispose()
	{
		GameHarness.Server.Received -= Receive;
		Dispose();
	}

	void Receive(string request, string form)
	{
		lock (received)
			received.Add(form.Length > 0 ? request + " " + form : request);
	}

	List<string> Received()
	{
		lock (received)
			return received.ToList();
	}

	// The last one of its class that is shown and, a window, has appeared (its buttons take a tap).
	static T Shown<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().LastOrDefault(u => u.gameObject.activeInHierarchy && !(u is BaseUI && ((BaseUI)(Component)u).IsAnimating));
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
	}

	// Taps the backdrop of the window once it lets a tap close it.
	static void TapAway(WindowUI window)
	{
		Halftone backdrop = null;
		RunUntil(() => (backdrop = window.GetComponentInChildren<Halftone>()) != null && backdrop.IsEnabled && !window.IsAnimating, "the backdrop takes a tap");
		backdrop.OnClick();
	}

	[Fact]
	public void TheTermsAreShownAgreedToAndTheTownFollows()
	{
		using (new ServedUser(u => u["user"]["agreedToTerms"] = false))
		{
			StartScene("Title");
			RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
			((TitleController)SceneController.Current).OnStartButtonClicked();
			// Out of the tutorial, the player is told first that the terms have changed.
			RunUntil(() => Shown<ConfirmWindow>() != null, "the terms notice is shown", 60);
			Shown<ConfirmWindow>().OnOKButtonClicked();

			// The terms' text, from the official site (here the server stand-in); then they can be agreed to.
			var terms = File.ReadAllText(Path.Combine(GameHarness.ServerData, "policies", "TermsOfService.txt"));
			RunUntil(() => Shown<TOSWindow>() != null && Field<UILabel>(Shown<TOSWindow>(), "text").text == terms, "the terms are shown", 30);
			RunUntil(() => Field<UIButton>(Shown<TOSWindow>(), "okButton").isEnabled, "the terms can be agreed to");
			Shown<TOSWindow>().OnAgreeButton();
			RunUntil(() => Received().Contains("PATCH /api/user/agree_to_terms"), "the agreement is sent");
		}
		// The server now holds the terms agreed to: the town loads.
		RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded, "the town is loaded", 60);
		Assert.True(Game.User.AgreedToTerms);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void ThePrologueIsTappedThroughAndTheAvatarCreationFollows()
	{
		using (new ServedUser(u => u["user"]["tutorialState"] = "GachaEnd"))
		{
			// The town sends a player at this state of the tutorial on to the prologue.
			StartScene("Ingame");
			RunUntil(() => SceneController.Current is PrologueController && SceneController.Current.Loaded && Shown<PrologueView>() != null, "the prologue is shown", 60);
			Shown<PrologueView>().Next();

			RunUntil(() => SceneController.Current is AvatarCreateController && SceneController.Current.Loaded, "the avatar creation follows");
			Assert.Contains("POST /api/tutorials/next_state", Received());
			Assert.Equal(TutorialStates.AvatarCreateStart, Game.User.TutorialState);
		}
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void TheFamilyHeadIsNamedChosenAndCreatedThenTheTownFollows()
	{
		using (var user = new ServedUser(u => u["user"]["tutorialState"] = "AvatarCreateStart"))
		{
			// The town sends a player at this state of the tutorial on to the avatar creation.
			StartScene("Ingame");
			RunUntil(() => SceneController.Current is AvatarCreateController && Shown<AvatarNameSelectView>() != null, "the name is asked for", 60);
			var name = Shown<AvatarNameSelectView>();
			var input = Field<UIInput>(name, "input");

			// A blank name is refused before it is sent.
			input.value = "  ";
			name.OnOKButtonClicked();
			RunUntil(() => Shown<ConfirmWindow>() != null, "the blank name is refused");
			Shown<ConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("", input.value);

			input.value = "Edmund";
			name.OnOKButtonClicked();
			RunUntil(() => Shown<AvatarCreateConfirmView>() != null && Field<UIButton>(Shown<AvatarCreateConfirmView>(), "okButton").isEnabled, "the candidates are shown", 60);
			Assert.Contains("GET /api/tutorials/check_nickname?nickname=Edmund", Received());
			Assert.Contains("POST /api/tutorials/head_avatar_candidates gender=male", Received());
			// The second candidate is chosen.
			var confirm = Shown<AvatarCreateConfirmView>();
			confirm.NextCandidateHead();
			RunUntil(() => Field<UIButton>(confirm, "okButton").isEnabled, "the second candidate is shown");
			confirm.OnOkButton();

			RunUntil(() => Shown<BrotherView>() != null && Field<UIButton>(Shown<BrotherView>(), "okButton").isEnabled, "the family is shown");
			Assert.Contains("POST /api/tutorials/create_avatars head_avatar_num=1&user_name=Edmund", Received());
			Shown<BrotherView>().OnOkButton();
			RunUntil(() => Shown<AvatarCreateStartView>() != null, "the start is offered");
			// The server has moved the player on to the town's tutorial.
			user.Change(u => u["user"]["tutorialState"] = "InitializeStep1");
			Shown<AvatarCreateStartView>().OnOkButton();

			RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded, "the town is loaded", 60);
			Assert.Equal(TutorialStates.InitializeStep1, Game.User.TutorialState);
		}
		Assert.Empty(Exceptions);
	}

	static string Step()
	{
		var tutorial = SingletonBehaviour<TutorialManager>.Instance;
		return tutorial.InTutorial ? tutorial.CurrentStepGroup.Topic : null;
	}

	[Fact]
	public void TheButlerStandsOnTheFieldForAStepThatPointsAtAFieldObject()
	{
		using (new ServedUser(u => { u["user"]["tutorialState"] = "InitializeStep1"; u["proposals"] = new Newtonsoft.Json.Linq.JArray(); }))
		{
			StartScene("Ingame");
			RunUntil(() => Shown<BringFriendView>() != null, "the town's tutorial has begun", 60);
			// Its step pointing at a field object, the butler shown at (3, 4) on the field.
			var step = SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup;
			var type = step.Target.type;
			step.Target.type = Tutorial.Target.Type.FieldObject;
			step.FieldButler.offset = new Vector2(3, 4);
			try
			{
				step.ShowFieldButler();
				var butler = Field<AvatarControl>(Field<List<Tutorial.Step>>(step, "steps")[0], "tutorialButler");
				Assert.Equal(new Vector2(3, 4), (Vector2)butler.transform.position);
				step.HideFieldButler();
			}
			finally
			{
				step.Target.type = type;
				step.FieldButler.offset = Vector2.zero;
			}
		}
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void TheTownsTutorialMarriesTheHeadAndTheAuntThenEnds()
	{
		// A new player: no marriage offers yet, none to poll for.
		var polling = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(GameHarness.ServerData, "api", "polling.json")));
		polling["proposal"] = false;
		using (new ServedUser(u => { u["user"]["tutorialState"] = "InitializeStep1"; u["proposals"] = new Newtonsoft.Json.Linq.JArray(); }))
		using (new ServedAnswer("api/polling.GET.json", polling.ToString()))
		{
			StartScene("Ingame");
			// Its first step brings a friend: the spouse's candidates; the second is proposed to with the plain ring.
			RunUntil(() => Shown<BringFriendView>() != null && Shown<BringFriendView>().GetComponentsInChildren<BringFriendItem>().Length > 1, "the spouse's candidates are shown", 60);
			Assert.Contains("POST /api/tutorials/spouse_avatar_candidates", Received());
			Shown<BringFriendView>().GetComponentsInChildren<BringFriendItem>()[1].OnProposalButton();
			RunUntil(() => Shown<ProposeApproachWindow>() != null, "the proposal is asked for");
			Shown<ProposeApproachWindow>().OnOKButtonClicked();
			RunUntil(() => Shown<SelectRingWindow>() != null, "the ring is asked for");
			Shown<SelectRingWindow>().OnRingButton();
			RunUntil(() => Shown<CutinAvatarWindow>() != null, "the proposal's success is shown");
			TapAway(Shown<CutinAvatarWindow>());
			RunUntil(() => Received().Any(r => r.StartsWith("POST /api/tutorials/create_spouse_avatars")), "the spouse is created");
			Assert.Contains("POST /api/tutorials/create_spouse_avatars spouse_avatar_num=1", Received());
			RunUntil(() => Shown<CutinAvatarWindow>() != null, "the marriage is shown");
			TapAway(Shown<CutinAvatarWindow>());

			// Then the aunt is offered a marriage; her offer is accepted from the house's list, her view, its marriage menu.
			RunUntil(() => Step() == "AcceptMarriageOffer", "the aunt is offered a marriage");
			var auntId = Game.User.Proposals.Received.Single().toAvatarId;
			SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
			AvatarListItem aunt = null;
			RunUntil(() => (aunt = Object.FindObjectsOfType<AvatarListItem>().FirstOrDefault(i => i.OnSelect != null && Field<AvatarModel>(i, "avatar").id == auntId)) != null,
				"the house lists the aunt");
			aunt.AvatarListItemsTap();
			RunUntil(() => Shown<AvatarOperationMyHouseWidget>() != null, "the aunt is shown");
			Shown<AvatarOperationMyHouseWidget>().OnMarriageButtonClick();
			RunUntil(() => Shown<AvatarMarriageMenuView>() != null, "her marriage menu is shown");
			Shown<AvatarMarriageMenuView>().OnMarriageOfferButtonClick();
			RunUntil(() => Shown<OfferAvatarItem>() != null, "her offer is shown");
			Shown<OfferAvatarItem>().OnAcceptButton();
			RunUntil(() => Shown<ConfirmWindow>() != null, "the acceptance is asked for");
			Shown<ConfirmWindow>().OnOKButtonClicked();
			RunUntil(() => Received().Any(r => r.StartsWith("POST /api/tutorials/aunt_marriage")), "the aunt's marriage is sent");
			Assert.Contains("POST /api/tutorials/aunt_marriage avatar_id=" + auntId, Received());

			// The butler's talks to the end, each tapped through; the marriage's cut-ins tapped away between.
			RunUntil(() =>
			{
				var backdrop = Shown<CutinAvatarWindow>() == null ? null : Shown<CutinAvatarWindow>().GetComponentInChildren<Halftone>();
				if (backdrop != null && backdrop.IsEnabled)
					backdrop.OnClick();
				if (Shown<ButlerMessageWindow>() != null)
					Shown<ButlerMessageWindow>().OnClick();
				return !Game.User.InTutorial;
			}, "the tutorial ends", 60);
			RunUntil(() => Received().Contains("POST /api/tutorials/done"), "the end is sent");
			// Its last talk opens the church.
			RunUntil(() => Shown<ChurchWindow>() != null, "the church is open");
		}
		Assert.Empty(Exceptions);
	}
}
