/*
 * Shows the parade's mandatory and optional member slots, count labels and start button, and opens
 * an assignment screen when a slot is tapped. Initialize refreshes the parade bundle through
 * ParadeManager behind a loading icon, then SetupView rebuilds the slots, text and button. Resume
 * repeats that refresh when the last assign controller reports a conflict; otherwise it only
 * redraws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class ParadeMemberView : NavigationUI
{
	[SerializeField] UIGrid grid;
	[SerializeField] Prefab mandatoryItemPrefab;
	[SerializeField] Prefab optionalItemPrefab;
	[SerializeField] ParadeStartButton startButton;
	[SerializeField] ParadeMemberLabel mandatoryLabel;
	[SerializeField] ParadeMemberLabel optionalLabal;
	[SerializeField] ParadeMemberCountLabel memberCountLabel;
	[SerializeField] Transform loadingIconRoot;
	[SerializeField] GameObject contents;

	private List<ParadeMemberItem> mandatoryItems = new List<ParadeMemberItem>();
	private List<ParadeMemberItem> optionalItems = new List<ParadeMemberItem>();

	/// <summary>
	/// Read through Game.User on every access, so each setup step sees the bundle that is current
	/// at that moment.
	/// </summary>
	ParadeModel Parade { get { return Game.User.ParadeBundle.Parade; } }
	ParadeSummaryModel Summary { get { return Game.User.ParadeBundle.Summary; } }
	/// <summary>
	/// Set on each slot tap and checked by Resume; it stays null until the first tap.
	/// </summary>
	private ParadeAssignViewController assivnViewController;

	public void OnStartButtonClick()
	{
		// Without arrived troops only a message is shown; on success the whole base UI closes, not
		// just this view.
		if (!ParadeManager.Instance.IsTroopsArrived)
		{
			AvatarConfirmWindow.GenerateOK(Localization.Get("ParadeMemberView.WaitingStart.Message"), DummyAvatarModelFactory.Knight());
			return;
		}

		ParadeManager.Instance.StartParade();
		navigation.BaseUI.Close();
	}

	public override void Resume(bool animation)
	{
		base.Resume(animation);

		if (assivnViewController != null && assivnViewController.IsConflicted)
		{
			Initialize();
		}
		else
		{
			SetupView();
		}
	}

	public void Initialize()
	{
		contents.SetActive(false);
		LoadingIcon loading = LoadingIcon.InstantiateTo(loadingIconRoot, false, LoadingIcon.Type.Default);

		// The Done callbacks run in order: remove the icon, reveal the contents, then draw the
		// view.
		ParadeManager.Instance.UpdateBundle()
			.Done(_ => loading.Destroy())
			.Done(_ => contents.SetActive(true))
			.Done(_ => SetupView())
			.AddTo(this);
	}

	private void SetupView()
	{
		SetupParticipationAvatars();
		SetupText();
		SetupStartButton();
	}

	private void SetupParticipationAvatars()
	{
		grid.transform.DeleteAllChildren();

		mandatoryItems.Clear();
		optionalItems.Clear();
		for (int i = 0; i < Parade.MaxMandatoryAvatarCount; i++)
		{
			ParadeMemberItem mandatoryItem = mandatoryItemPrefab
				.InstantiateTo<ParadeMemberItem>(grid.transform);
			// Named from the grid's child count padded to four digits, e.g. a count of 3 gives
			// "0003", so name order matches numeric order.
			mandatoryItem.gameObject.name = string.Format("{0:0000}", grid.GetChildList().Count);
			mandatoryItems.Add(mandatoryItem);
		}
		for (int i = 0; i < Parade.MaxOptionalAvatarCount; i++)
		{
			ParadeMemberItem optionalItem = optionalItemPrefab
				.InstantiateTo<ParadeMemberItem>(grid.transform);
			optionalItem.gameObject.name = string.Format("{0:0000}", grid.GetChildList().Count);
			optionalItems.Add(optionalItem);
		}

		// Each member takes the first still-empty slot of its kind, so slots fill in list order.
		Parade.Members
			.FindAll(p => p.IsMandatory)
			.ForEach(ppa => mandatoryItems.Find(item => item.IsEmpty()).SetModel(ppa));

		Parade.Members
			.FindAll(p => !p.IsMandatory)
			.ForEach(ppa => optionalItems.Find(item => item.IsEmpty()).SetModel(ppa));

		// With no member of a kind assigned, the first slot of that kind shows a balloon hint.
		if (mandatoryItems.FindAll(item => !item.IsEmpty()).Count == 0)
		{
			mandatoryItems[0].ShowBalloon();
		}

		if (optionalItems.FindAll(item => !item.IsEmpty()).Count == 0)
		{
			optionalItems[0].ShowBalloon();
		}

		Observable.Merge(mandatoryItems.Select(item => item.OnClickAsObservable()))
			.Subscribe(_ =>
			{
				ParadeAssignView assignView = UIManager.Instance.GenerateUI<ParadeAssignView>();
				navigation.BaseUI.AddChild(assignView);
				navigation.PushUI(assignView);
				// The last argument tells the controller the slot kind: true for mandatory, false
				// for optional.
				assivnViewController = new ParadeAssignViewController(assignView, Parade, true);
			});

		Observable.Merge(optionalItems.Select(item => item.OnClickAsObservable()))
			.Subscribe(_ =>
			{
				ParadeAssignView assignView = UIManager.Instance.GenerateUI<ParadeAssignView>();
				navigation.BaseUI.AddChild(assignView);
				navigation.PushUI(assignView);
				assivnViewController = new ParadeAssignViewController(assignView, Parade, false);
			});

		grid.Reposition();
	}

	private void SetupText()
	{
		mandatoryLabel.Initialize(true, Parade.MandatoryAvatarCount, Parade.MaxMandatoryAvatarCount);
		optionalLabal.Initialize(false, Parade.OptionalAvatarCount, Parade.MaxOptionalAvatarCount);
		memberCountLabel.Initialize(Summary.TotalCount, EvtParade.Current.minimumAverageRankingCount);
	}

	private void SetupStartButton()
	{
		// Enabled only when the model allows starting, and hidden once the parade has started.
		startButton.Enable = Parade.CanStart;
		startButton.Active = !Parade.IsStarted;
	}

	public void OnProvisionCountButtonTap()
	{
		ConfirmWindow.GenerateOK(Localization.Get("ParadeMemberView.Confirm.Message"), (string)null);
	}
}
