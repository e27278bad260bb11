/*
 * Runs the avatar selection screen for a location match: each player picks one of their own
 * marriageable avatars, sees the partner's pick live through the matching model's events,
 * confirms, and then proposes marriage. Initialize subscribes to the model's selected, confirmed,
 * disconfirmed and left events. Only after the model's Start promise resolves does it map the
 * sending and receiving placeholders to "mine" and "theirs" and build the grid, and most later
 * handlers rely on that mapping. Every change to either pick recomputes the Relation from both
 * sides' points of view, so each placeholder's animation shows gender and affinity. A proposal
 * goes through Confirm, a confirmation window, validation and Propose, then ends in a success
 * sequence, a hesitant retry path or a fail sequence; the success and fail sequences finish by
 * calling Reload to start a new round.
 */
using System.Collections.Generic;
using UnityEngine;
using SocketIO;
using UniRx;
using UniPromise;

using Random = UnityEngine.Random;

public class LocationAvatarSelectView : BaseUI
{

	// Views

	[SerializeField]
	private GameObject contents;

	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private UIScrollView itemScrollView;
	[SerializeField]
	private UIGrid itemGrid;

	[SerializeField]
	private UILabel itemEmpty;

	[SerializeField]
	private LocationAvatarSelectTab maleTab;

	[SerializeField]
	private LocationAvatarSelectTab femaleTab;

	[SerializeField]
	private Prefab uiAvatarPrefab;

	[SerializeField]
	private LocationAvatarSelectPlaceHolder sendingAvatarPlaceHolder;

	[SerializeField]
	private LocationAvatarSelectPlaceHolder receivingAvatarPlaceHolder;

	[SerializeField]
	private Transform selectionFrame;

	// Variables

	private bool proposalSuccess;

	/// <summary>
	/// me is rebuilt from Game.User on each Initialize, while them is the same partner object
	/// across Reloads, so its first-time and friend state carry over between rounds.
	/// </summary>
	private LocationMatchingUserModel me;
	private LocationMatchingUserModel them;
	private LocationMatchingAvatarSelectModel selector;

	/// <summary>
	/// My avatars offered in the grid, filtered once per Initialize; UpdateTabView and the detail
	/// view both page through it by gender.
	/// </summary>
	private List<AvatarModel> myAvatarCandidates;

	/// <summary>
	/// Each is null until that side picks, and both are reset to null whenever a round starts.
	/// </summary>
	private AvatarModel mySelectedAvatar;
	private AvatarModel theirSelectedAvatar;
	/// <summary>
	/// Initialize never resets this, so the tab last chosen stays open across Reloads.
	/// </summary>
	private AvatarModel.Gender selectedGender;

	/// <summary>
	/// Each points at either sendingAvatarPlaceHolder or receivingAvatarPlaceHolder depending on
	/// IsSender; they stay unset until matching.Start resolves.
	/// </summary>
	private LocationAvatarSelectPlaceHolder mySelectedAvatarPlaceHolder;
	private LocationAvatarSelectPlaceHolder theirSelectedAvatarPlaceHolder;

	// Initialize

	public void Initialize(LocationMatchingAvatarSelectModel matching, LocationMatchingUserModel them)
	{
		me = new LocationMatchingUserModel(Game.User);
		this.them = them;
		selector = matching;

		myAvatarCandidates = AvatarManager.Instance.Workers.CollectMarriageable(Game.User.Proposals);
		// The sender cannot offer their head avatar, and neither side can offer an avatar that is
		// voyaging.
		myAvatarCandidates.RemoveAll(a => (matching.IsSender && a.IsHead) || a.IsVoyaging);

		// The panel stays up without a countdown until the round starts; cancelling it closes
		// every UI and leaves the match.
		var panel = UIManager.Instance.PresentUI<LocationWaitPanel>();
		panel.EnableTimeout = false;
		panel.onCancel = delegate {
			UIManager.Instance.CloseAllUI();
		};
		contents.SetActive(false);

		matching
			.SelectedAsObservable()
			.Subscribe(SetTheirAvatar)
			.AddTo(this);
		// Setting their avatar before showing the badge means the confirmed badge lands on the
		// avatar that was just confirmed.
		matching
			.ConfirmedAsObservable()
			.Do(SetTheirAvatar)
			.Subscribe(a => {
				theirSelectedAvatarPlaceHolder.SetConfirmed();
			})
			.AddTo(this);
		matching
			.DisconfirmedAsObservable()
			.Subscribe(evt => {
				theirSelectedAvatarPlaceHolder.UnsetConfirmed();
			})
			.AddTo(this);
		// If the partner leaves, all UI closes and an OK notice appears; dismissing it closes all
		// UI again, which also removes anything opened in the meantime.
		matching
			.LeftAsPromise()
			.Done(msg => {
				UIManager.Instance.CloseAllUI();
				var win = ConfirmWindow.GenerateOK(Localization.Get("LocationMatching.Socket.ClosedByThem"), null);
				win.OnDisappearing = delegate {
					UIManager.Instance.CloseAllUI();
				};
			})
			.AddTo(this);
		matching.Start().Done(list => {
			panel.Close();
			contents.SetActive(true);

			mySelectedAvatar = null;
			theirSelectedAvatar = null;

			// The sending slot is flipped whichever side is mine.
			sendingAvatarPlaceHolder.SetFlip(true);

			mySelectedAvatarPlaceHolder = matching.IsSender ? sendingAvatarPlaceHolder : receivingAvatarPlaceHolder;
			mySelectedAvatarPlaceHolder.SetMine(me, uiAvatarPrefab);

			theirSelectedAvatarPlaceHolder = matching.IsSender ? receivingAvatarPlaceHolder : sendingAvatarPlaceHolder;
			theirSelectedAvatarPlaceHolder.SetTheirs(them, uiAvatarPrefab);

			// The selection frame marks my own slot.
			selectionFrame.position = mySelectedAvatarPlaceHolder.transform.position;

			UpdateTabView();
		}).AddTo(this);
	}

	/// <summary>
	/// Starts a new round after a marriage sequence by disposing the current selector and building
	/// a fresh model from the partner and the old selector, but only while the room is still
	/// connected. After a successful proposal, if the partner's friend category is missing or is
	/// anything other than acquaintance, a butler message is shown first. The new round then waits
	/// for its OK, and the connection is checked again at that point.
	/// </summary>
	private void Reload()
	{
		this.selector.Dispose();
		if (proposalSuccess)
		{
			if (!them.FriendCategory.HasValue)
			{
				var win = AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("LocationMatchingAvatarSelectView.Relation.ButlerMessage"));
				win.onOK = _ =>
				{
					if (this.selector.IsRoomConnected)
					{
						this.Initialize(new LocationMatchingAvatarSelectModel(this.them, this.selector), this.them);
					}
				};
				return;
			}

			if (them.FriendCategory != FriendCategory.acquaintance || !them.FriendCategory.HasValue)
			{
				var win = AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("LocationMatchingAvatarSelectView.Relation.ButlerMessage"));
				win.onOK = _ =>
				{
					if (this.selector.IsRoomConnected)
					{
						this.Initialize(new LocationMatchingAvatarSelectModel(this.them, this.selector), this.them);
					}
				};
				return;
			}
		}

		// Reached after a failed proposal, or after a success with a partner who is an
		// acquaintance.
		if (this.selector.IsRoomConnected)
		{
			this.Initialize(new LocationMatchingAvatarSelectModel(them, selector), them);
		}
	}

	/// <summary>
	/// Rebuilds the grid for selectedGender. Existing children are deleted first, so items never
	/// pile up. With no candidates of that gender, only the empty label is shown. The scroll view
	/// is reset in both cases.
	/// </summary>
	private void UpdateTabView()
	{
		maleTab.SetActive(selectedGender == AvatarModel.Gender.Male);
		femaleTab.SetActive(selectedGender == AvatarModel.Gender.Female);

		Util.DeleteAllChildren(itemGrid.transform);
		var items = myAvatarCandidates.FindAll(a => a.gender == selectedGender);
		if (items.Count > 0)
		{
			itemEmpty.gameObject.SetActive(false);
			foreach (var item in items)
			{
				var instantiated = itemPrefab.InstantiateTo<LocationAvatarSelectItem>(itemGrid.transform);
				instantiated.Initialize(item);
				instantiated.onSelect = avatar => OnSelect(avatar);
				instantiated.onTabDetail = avatar => OpenDetailView(avatar);
			}

			itemGrid.repositionNow = true;
			itemGrid.Reposition();
		}
		else
		{
			itemEmpty.gameObject.SetActive(true);
		}
		itemScrollView.ResetPosition();
	}

	/// <summary>
	/// The pick is sent to the partner through the selector first, then shown locally.
	/// </summary>
	void OnSelect(AvatarModel avatar)
	{
		selector.Select(avatar);
		SetMyAvatar(avatar);
	}

	/// <summary>
	/// For my own avatar, the detail view pages through every candidate of that gender and starts
	/// at the tapped one; its Decide action selects the avatar on screen and navigates back. The
	/// partner's avatar is shown alone, with no decide label or callback.
	/// </summary>
	void OpenDetailView(AvatarModel avatar)
	{
		var widget = UIManager.Instance.GenerateUI<AvatarWidgetView>();
		if (avatar.userId == Game.User.Id)
		{
			// Example: same-gender candidates [A, B, C] and tapping B open the view at index 1.
			var models = myAvatarCandidates.FindAll(a => a.gender == avatar.gender);
			widget.InitializeForLocation(models, models.IndexOf(avatar), Game.User.AsPlayer(), Localization.Get("LocationAvatarSelectView.Detail.Decide"), (a => {
				OnSelect(a);
				navigation.Back(true);
			}));
		}
		else
		{
			widget.InitializeForLocation(new List<AvatarModel> { avatar }, 0, them.ToPlayer(), null, null);
		}
		navigation.BaseUI.AddChild(widget, true);
		navigation.PushUI(widget, true);
	}

	/// <summary>
	/// Relations are judged from the side whose animation is being set: the from-arguments are that
	/// side, and isReceiver is true when that side is the receiver. My new pick can switch their
	/// Hate reaction on or off, so their animation is refreshed as well.
	/// </summary>
	void SetMyAvatar(AvatarModel avatar)
	{
		mySelectedAvatar = avatar;

		var relation = CheckRelation(!this.selector.IsSender, me, them, mySelectedAvatar, theirSelectedAvatar);
		var request = RelationToAnimationRequest(relation);
		mySelectedAvatarPlaceHolder.SetAvatar(avatar, request);

		var theirRelation = CheckRelation(this.selector.IsSender, them, me, theirSelectedAvatar, mySelectedAvatar);
		var theirRequest = RelationToAnimationRequest(theirRelation);
		theirSelectedAvatarPlaceHolder.ChangeAnimation(theirRequest);
	}

	/// <summary>
	/// Mirror of SetMyAvatar for the partner's pick; if either pick is null, CheckRelation yields
	/// Normal for both sides.
	/// </summary>
	void SetTheirAvatar(AvatarModel avatar)
	{
		theirSelectedAvatar = avatar;

		var relation = CheckRelation(this.selector.IsSender, them, me, theirSelectedAvatar, mySelectedAvatar);
		var request = RelationToAnimationRequest(relation);
		theirSelectedAvatarPlaceHolder.SetAvatar(avatar, request);

		var myRelation = CheckRelation(!this.selector.IsSender, me, them, mySelectedAvatar, theirSelectedAvatar);
		var myRequest = RelationToAnimationRequest(myRelation);
		mySelectedAvatarPlaceHolder.ChangeAnimation(myRequest);
	}

	private void OpenProposeConfirmWindow()
	{
		// The sender's avatar is the "to" side and the receiver's the "from" side, whichever one
		// is mine.
		var to = !this.selector.IsSender ? this.theirSelectedAvatar : this.mySelectedAvatar;
		var from = !this.selector.IsSender? this.mySelectedAvatar : this.theirSelectedAvatar;
		// The window is set up with the to and from avatars, then switched into its
		// location-matching layout.
		var window = UIManager.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow", null);
		window.Initialize(to, from);
		window.SetLocationMatchingView();
		// OK validates and proposes again. The result is evaluated before the window closes, a
		// conflict shows the server's comment, and any rejection, including a failed local
		// validation, simply closes the window.
		window.onOK = delegate (AvatarModel _) {
			window.SwitchLocationMatchingWait();
			ValidateAndPropose()
				.Done((proposal) => EvaluateProposeResult(proposal))
				.Done((p) => window.Close())
				.Conflict((msg) => HandleProposalConflict(msg))
				.Fail(e => window.Close())
				.AddTo(window.gameObject);
		};
		// Cancelling clears both confirmed badges and withdraws my confirmation from the partner.
		window.onCancel = delegate (AvatarModel _) {
			window.Close();
			ResetAvatarConfirmationBadge();
			selector.Disconfirm();
		};

		// If the partner withdraws while this window is open, it closes; the subscription ends
		// with the window.
		selector
			.DisconfirmedAsObservable()
			.Subscribe(evt => {
				ResetAvatarConfirmationBadge();
				window.Close();
			})
			.AddTo(window.gameObject);
	}

	/// <summary>
	/// Each failed check has already shown its own window, so the rejected promise only drives the
	/// caller's Fail branch.
	/// </summary>
	private Promise<LocationMatchingProposalModel> ValidateAndPropose()
	{
		if (!RelationValidation())
		{
			return new RejectedPromise<LocationMatchingProposalModel>(new System.Exception("Dummy Error"));
		}

		return selector.Propose();
	}

	/// <summary>
	/// An unsuccessful proposal is handled by role: the sender waits for the receiver's retry
	/// decision, and the receiver is offered to ring again.
	/// </summary>
	private void EvaluateProposeResult(LocationMatchingProposalModel proposal)
	{
		if (proposal.IsSuccessful)
		{
			TriggerProposeSuccessEvent(proposal);
		}
		else if (this.selector.IsSender)
		{
			OpenHesitantWaitWindow(proposal);
		}
		else
		{
			HesitantFlow(proposal);
		}
	}

	/// <summary>
	/// The sender's sequence gets the to-side rank points and roulette ticket, and the receiver's
	/// gets the from-side ones, matching the to/from mapping in OpenProposeConfirmWindow.
	/// proposalSuccess is set before the sequence ends so that Reload sees it. IsFirstTime is read
	/// when the sequence is initialized, so clearing it afterwards does not change that sequence.
	/// </summary>
	private void TriggerProposeSuccessEvent(LocationMatchingProposalModel proposal)
	{
		proposalSuccess = true;
		if (this.selector.IsSender) {
			var marry = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceLocationMarry>(false, false);
			marry.Initialize(this.theirSelectedAvatar, this.mySelectedAvatar, proposal.ToRewardRankPoint, proposal.RouletteTicketForToUser, them.IsFirstTime);
		} else {
			var marry = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceLocationMarriageSuccess>(false, false);
			marry.Initialize(this.mySelectedAvatar, this.theirSelectedAvatar, proposal.FromRewardRankPoint, proposal.RouletteTicketForFromUser, them.IsFirstTime);
		}
		SingletonBehaviour<SequenceManager>.Instance.StartSequence(() => Reload());
		if (them.IsFirstTime) {
			them.DidCompleteFirstTime();
		}
	}

	/// <summary>
	/// from and to follow the same mapping as OpenProposeConfirmWindow; clearing proposalSuccess
	/// makes the following Reload skip the butler message.
	/// </summary>
	private void TriggerProposeFailEvent()
	{
		this.proposalSuccess = false;
		var from = !this.selector.IsSender ? this.mySelectedAvatar : this.theirSelectedAvatar;
		var to = !this.selector.IsSender ? this.theirSelectedAvatar : this.mySelectedAvatar;
		var fail = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageFail>(false, false);
		fail.Initialize(from, to, null);
		SingletonBehaviour<SequenceManager>.Instance.StartSequence(() => Reload());
	}

	/// <summary>
	/// Sender side of a hesitant result. The wait window closes either when the partner
	/// disconfirms, which also clears the badges, or when the retry resolves, whose boolean decides
	/// between the success and fail sequences.
	/// </summary>
	private void OpenHesitantWaitWindow(LocationMatchingProposalModel proposal)
	{
		var window = UIManager.Instance.PresentUI<LocationAvatarSelectHesitantWaitWindow>();
		window.Initialize(this.mySelectedAvatar);

		this.selector
			.DisconfirmedAsObservable()
			.Subscribe(evt => {
				this.ResetAvatarConfirmationBadge();
				window.Close();
			})
			.AddTo(window.gameObject);
		this.selector
			.WaitForRetry()
			.Done(res => window.Close())
			.Done(res => EvaluateRetryResult(proposal, res))
			.AddTo(window.gameObject);
	}

	/// <summary>
	/// Receiver side of a hesitant result. The crystal cost comes from the proposal's
	/// compatibility. Ringing retries with the expensive flag false, while the expensive ring
	/// retries with it true and then passes the same cost to the window's callback. Both retries
	/// hold a normal UI lock while pending. Cancelling tells the selector and clears the badges.
	/// </summary>
	private void HesitantFlow(LocationMatchingProposalModel proposal)
	{
		var needCrystal = CrystalCalculator.ProposalRetry(proposal.Compatibility);
		var window = UIManager.Instance.PresentUI<LocationAvatarSelectRingWindow>();
		window.Initialize(needCrystal);
		window.onRing = delegate () {
			this.selector.Retry(proposal, false)
				.WithLock(UIManager.LockType.Normal)
				.Done(res => EvaluateRetryResult(proposal, res))
				.Conflict(msg => HandleProposalConflict(msg))
				.AddTo(this);
		};
		window.onExpensiveRing = delegate (System.Action<int, Vector3> applyCrystalMethod) {
			this.selector.Retry(proposal, true)
				.WithLock(UIManager.LockType.Normal)
				.Done(res => EvaluateRetryResult(proposal, res))
				.Done(res => applyCrystalMethod(needCrystal, Vector3.zero))
				.Conflict(msg => HandleProposalConflict(msg))
				.AddTo(this);
		};
		window.onCancel = delegate () {
			this.selector.CancelRetry(proposal)
				.WithLock(UIManager.LockType.Normal)
				.Done(_ => {
					ResetAvatarConfirmationBadge();
				})
				.AddTo(this);
		};
	}

	/// <summary>
	/// true plays the success sequence; false plays the fail sequence and clears both badges.
	/// </summary>
	private void EvaluateRetryResult(LocationMatchingProposalModel proposal, bool result)
	{
		if (result)
		{
			TriggerProposeSuccessEvent(proposal);
		}
		else
		{
			TriggerProposeFailEvent();
			ResetAvatarConfirmationBadge();
		}
	}

	/// <summary>
	/// The message is split into parts, and the indexers expect both the AvatarComment and
	/// WindowComment keys to be present.
	/// </summary>
	void HandleProposalConflict(string message)
	{
		var data = ProposalModel.ErrorMassageSplit(message);
		var window = UIManager.Instance.PresentUI<AvatarCommentWindow>();
		window.Initialize(mySelectedAvatar, data["AvatarComment"], data["WindowComment"], AnimationRequest.Avatar.Hate(null));
		ResetAvatarConfirmationBadge();
	}

	public void OnMaleTabButton()
	{
		// Switching tabs rebuilds the grid for the chosen gender.
		selectedGender = AvatarModel.Gender.Male;
		UpdateTabView();
	}

	public void OnFemaleTabButton()
	{
		selectedGender = AvatarModel.Gender.Female;
		UpdateTabView();
	}

	/// <summary>
	/// Sent is the sender's avatar, whichever side is mine; nothing happens until that side has
	/// picked.
	/// </summary>
	public void OnSentDetailButton()
	{
		var target = !this.selector.IsSender ? theirSelectedAvatar : mySelectedAvatar;
		if (target == null)
		{
			return;
		}
		OpenDetailView(target);
	}

	/// <summary>
	/// Received is the receiver's avatar; nothing happens until it is picked.
	/// </summary>
	public void OnReceivedDetailButton()
	{
		var target = !this.selector.IsSender ? mySelectedAvatar : theirSelectedAvatar;
		if (target == null)
		{
			return;
		}
		OpenDetailView(target);
	}

	/// <summary>
	/// Validates locally and shows my confirmed badge before the partner answers, then waits on a
	/// panel whose timeout stays enabled. Cancelling, or the panel's timeout that calls the same
	/// handler, withdraws the confirmation. When Confirm resolves, the propose window opens.
	/// </summary>
	public void OnMarriageButton()
	{
		if (!RelationValidation())
		{
			return;
		}

		mySelectedAvatarPlaceHolder.SetConfirmed();

		var panel = UIManager.Instance.PresentUI<LocationWaitPanel>();
		panel.onCancel = delegate {
			panel.Close();
			ResetAvatarConfirmationBadge();
			selector.Disconfirm();
		};
		selector
			.Confirm()
			.Done(_ => {
				panel.Close();
				OpenProposeConfirmWindow();
			})
			.AddTo(panel.gameObject);
	}

	/// <summary>
	/// Picks the idle and reaction animations and can block a proposal.
	/// </summary>
	enum Relation
	{
		Normal,
		SameGender,
		Hate,
	}

	/// <summary>
	/// Judged from fromUser's side. Normal when either avatar is missing. SameGender whenever the
	/// genders match. Hate only for the receiving side, when neither user is first-time and the
	/// affinity point is below zero. Example: a receiver, both users past their first time, and
	/// AffinityPoint -3 give Hate; the same avatars with either user on their first time give
	/// Normal.
	/// </summary>
	static Relation CheckRelation(bool isReceiver, LocationMatchingUserModel fromUser, LocationMatchingUserModel toUser, AvatarModel fromAvatar, AvatarModel toAvatar)
	{
		if (fromAvatar != null && toAvatar != null)
		{
			if (fromAvatar.gender == toAvatar.gender)
			{
				return Relation.SameGender;
			}

			var isFirstTime = fromUser.IsFirstTime || toUser.IsFirstTime;
			if (isReceiver && !isFirstTime)
			{
				var point = ProposalModel.AffinityPoint(fromAvatar, toAvatar, fromUser.MstRank, toUser.MstRank);
				if (point < 0)
				{
					return Relation.Hate;
				}
			}

		}

		return Relation.Normal;
	}

	private void ResetAvatarConfirmationBadge()
	{
		mySelectedAvatarPlaceHolder.UnsetConfirmed();
		theirSelectedAvatarPlaceHolder.UnsetConfirmed();
	}

	/// <summary>
	/// SameGender gives idle "Tired" with no reaction, Hate gives "Idle" plus "HateMaybe", and
	/// Normal gives "Idle" alone.
	/// </summary>
	AnimationRequest RelationToAnimationRequest(Relation relation)
	{
		var idle = relation == Relation.SameGender ? "Tired" : "Idle";
		var reaction = relation == Relation.Hate ? "HateMaybe" : null;
		return new AnimationRequest(idle, reaction);
	}

	/// <summary>
	/// Checks run in a fixed order and stop at the first failure, each showing its own window: no
	/// pick, same gender, my receiver-side hate, a disposable costume on the sender's pick, then
	/// the partner's hate. A missing partner pick passes both relation checks, because
	/// CheckRelation returns Normal.
	/// </summary>
	bool RelationValidation()
	{
		if (mySelectedAvatar == null)
		{
			var message = Localization.Get("LocationAvatarSelectView.NotSelect");
			ConfirmWindow.GenerateOK(message, null);
			return false;
		}

		var myRelation = CheckRelation(!this.selector.IsSender, me, them, mySelectedAvatar, theirSelectedAvatar);
		if (myRelation == Relation.SameGender)
		{
			OpenSameGenderWindow();
			return false;
		}

		if (myRelation == Relation.Hate)
		{
			OpenReceiverHateWindow();
			return false;
		}

		// Only the sender's pick is checked, by looking up the product of its costume.
		if (this.selector.IsSender && Model.MstProduct.FindByMstCostume(mySelectedAvatar.costume.Mst).IsDisposable)
		{
			OpenTopCostumeWindow();
			return false;
		}

		var theirRelation = CheckRelation(this.selector.IsSender, them, me, theirSelectedAvatar, mySelectedAvatar);
		if (theirRelation == Relation.Hate)
		{
			OpenSenderHateWindow();
			return false;
		}

		return true;
	}

	/// <summary>
	/// The avatar's comment depends on my pick's gender, and the avatar plays Tired.
	/// </summary>
	void OpenSameGenderWindow()
	{
		string genderMessage;
		if (mySelectedAvatar.IsMale)
		{
			genderMessage = Localization.Get("LocationAvatarSelectView.SameGender.Male.Comment");
		}
		else
		{
			genderMessage = Localization.Get("LocationAvatarSelectView.SameGender.Female.Comment");
		}
		var message = Localization.Get("LocationAvatarSelectView.SameGender.Text");
		var window = UIManager.Instance.PresentUI<AvatarCommentWindow>();
		window.Initialize(mySelectedAvatar, genderMessage, message, AnimationRequest.Avatar.Tired(null));
	}

	/// <summary>
	/// Receiver-side rejection, with my avatar playing Hate.
	/// </summary>
	void OpenReceiverHateWindow()
	{
		var genderMessage = Localization.Get("LocationAvatarSelectView.Hate.Comment");
		var message = Localization.Get("LocationAvatarSelectView.Hate.Text");
		var window = UIManager.Instance.PresentUI<AvatarCommentWindow>();
		window.Initialize(mySelectedAvatar, genderMessage, message, AnimationRequest.Avatar.Hate(null));
	}

	/// <summary>
	/// Shown when the partner's side dislikes my pick, with my avatar playing Unskillful.
	/// </summary>
	void OpenSenderHateWindow()
	{
		var message = Localization.Get("LocationMatchingAvatarSelectView.Sender.Hate.Message");
		AvatarConfirmWindow.GenerateOK(message, this.mySelectedAvatar, AnimationRequest.Avatar.Unskillful(null));
	}

	/// <summary>
	/// Butler popup with a supplement line, for a disposable costume.
	/// </summary>
	void OpenTopCostumeWindow()
	{
		var message = Localization.Get("LocationMatchingAvatarSelectView.TopCostume.ButlerMessage");
		var supplement = Localization.Get("LocationMatchingAvatarSelectView.TopCostume.ButlerMessage.Supplement");
		ButlerMessagePopup.Generate(message, null, supplement);
	}

}
