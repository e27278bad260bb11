/*
 * Main parade menu: shows the event title and term, a banner and an avatar, and a countdown label
 * that is refreshed once a second together with which of two action buttons is visible. The tap
 * handlers push further parade screens onto the navigation stack. Most of them first check through
 * ParadeManager that the event is still active, and close the whole base UI when it is not.
 */
using System.Collections;
using UnityEngine;

public class ParadeMenuView : NavigationUI
{
	[SerializeField] BannerLoader bannerLoader;
	[SerializeField] UILabel remainTimeLabel;
	[SerializeField] UIButton alignAudienceButton;
	[SerializeField] UIButton startParadeButton;
	[SerializeField] UIAvatarView avatarView;

	private TermNavigationBar termBar;

	public void Initialize()
	{
		EvtParade evt = EvtParade.Current;
		termBar = base.NavigationBar as TermNavigationBar;
		termBar.SetTitle(Localization.Get("ParadeMenuView.Navigation.Text"), evt.startAt, evt.endAt);

		avatarView.Load(DummyAvatarModelFactory.Knight(), null);
		avatarView.Flip = true;

		bannerLoader.LoadImage(evt.bannerPath);

		StartCoroutine(UpdateInterval());
	}

	public override void Resume(bool animation)
	{
		base.Resume(animation);

		StartCoroutine(UpdateInterval());
	}

	/// <summary>
	/// Loops until Unity stops the coroutine, which happens when this object is disabled or
	/// destroyed; each pass redraws the label and buttons, then waits one second.
	/// </summary>
	private IEnumerator UpdateInterval()
	{
		while (true)
		{
			UpdateTimeLabelAndButton();
			yield return new WaitForSeconds(1f);
		}
	}

	private void UpdateTimeLabelAndButton()
	{
		ParadeModel parade = Game.User.ParadeBundle.Parade;

		// Four states: not started shows the can-create text; running counts down to the end;
		// finished counts down to when the next parade can be created; finished and ready shows
		// the can-create text again. Only the first two keep the assign button, and the last two
		// show the start button.
		if (!parade.IsStarted)
		{
			UpdateTimeLabelAsCanCreate();
			SetupAssignButton(true);
		}
		else if (!parade.IsFinished)
		{
			UpdateTimeLabelAsEndUntil(parade.SecondsUntilEnd);
			SetupAssignButton(true);
		}
		else if (!parade.CanCreateNextParade)
		{
			UpdateTimeLabelAsReEnableUntil(parade.SecondsUntilReEnable);
			SetupAssignButton(false);
		}
		else
		{
			UpdateTimeLabelAsCanCreate();
			SetupAssignButton(false);
		}
	}

	private void SetupAssignButton(bool canAssign)
	{
		// Exactly one of the two buttons is active at a time.
		alignAudienceButton.gameObject.SetActive(canAssign);
		startParadeButton.gameObject.SetActive(!canAssign);
	}

	private void UpdateTimeLabelAsCanCreate()
	{
		remainTimeLabel.text = Localization.Get("ParadeMenuView.TimeCount.CanCreate");
	}

	private void UpdateTimeLabelAsEndUntil(int seconds)
	{
		remainTimeLabel.text = Localization.Format ("ParadeMenuView.TimeCount.InSession", GameTimeHelper.GetHHMMSSTimeText (seconds));
	}

	private void UpdateTimeLabelAsReEnableUntil(int seconds)
	{
		remainTimeLabel.text = Localization.Format ("ParadeMenuView.TimeCount.InPreparation", GameTimeHelper.GetHHMMSSTimeText (seconds));
	}

	// --------------------------------------------------
	// Transfer

	private void ShowParticipationView()
	{
		ParadeMemberView view = UIManager.Instance.GenerateUI<ParadeMemberView>();
		view.Initialize();
		navigation.BaseUI.AddChild(view);
		navigation.PushUI(view);
	}

	/// <summary>
	/// Returns false and closes the base UI when the event is no longer active, so callers stop
	/// before opening anything.
	/// </summary>
	private bool CheckEventEnd() {
		if (!ParadeManager.CheckActive()) {
			navigation.BaseUI.Close ();
			return false;
		}

		return true;
	}

	public void OnAlignAudienceButtonTap() {
		if (!CheckEventEnd()) return;

		ShowParticipationView();
	}

	public void OnStartNextParadeButtonTap() {
		if (!CheckEventEnd()) return;

		// While the cooldown is still running, the reduce-time window is shown instead, and its
		// immediate-reduce callback performs the same create-and-close steps.
		if (Game.User.ParadeBundle.Parade.CanCreateNextParade) {
			ParadeManager.Instance.CreateNextParade();
			navigation.BaseUI.Close();
		} else {
			ParadeReduceTimeWindow window = UIManager.Instance.PresentUI<ParadeReduceTimeWindow>();
			window.Initialize();
			window.onImmediateReduce = () =>
			{
				ParadeManager.Instance.CreateNextParade();
				navigation.BaseUI.Close();
			};
		}
	}

	public void OnFriendParadeJoinButtonTap()
	{
		if (!CheckEventEnd()) return;

		ParadeParticipationView view = UIManager.Instance.GenerateUI<ParadeParticipationView>();
		navigation.BaseUI.AddChild(view);
		navigation.PushUI(view);
		view.InitializeForNew();
	}

	public void OnParticipationsButtonTap()
	{
		if (!CheckEventEnd()) return;

		ParadeParticipationView view = UIManager.Instance.GenerateUI<ParadeParticipationView>();
		navigation.BaseUI.AddChild(view);
		navigation.PushUI(view);
		view.InitializeForEdit();
	}

	public void OnFriendParadeNobleDemandButtonTap()
	{
		if (!CheckEventEnd()) return;

		ParadeFriendNobleDemandView view = UIManager.Instance.GenerateUI<ParadeFriendNobleDemandView>();
		navigation.BaseUI.AddChild(view);
		navigation.PushUI(view);
	}

	/// <summary>
	/// Opens rewards without the active check, so this screen stays reachable after the event ends.
	/// </summary>
	public void OnRewardButtonTap()
	{
		ParadeRewardView view = UIManager.Instance.GenerateUI<ParadeRewardView>();
		navigation.BaseUI.AddChild(view);
		navigation.PushUI(view);
		view.Initialize();
	}

	public void OnTrendButtonTap()
	{
		// The trend view is built inside the callback passed to TutorialManager.Insert under the
		// ParadeKingTrend category, not directly.
		TutorialManager.Instance.Insert(SupplementalTutorialModel.Categories.ParadeKingTrend, () =>
		{
			KingTrendView view = UIManager.Instance.GenerateUI<KingTrendView>();
			navigation.BaseUI.AddChild(view);
			navigation.PushUI(view);
			view.Initialize(EvtParade.Current.kingTrends);
		}, true);
	}

	public void OnBannerTap()
	{
		Application.OpenURL(EvtParade.Current.webUrl);
	}
}
