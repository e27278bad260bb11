/*
 * Shows what the player's visiting avatar can do about one neighbor avatar for marriage proposals,
 * and runs the chosen action. CheckProposeState derives a state from the two avatars and from two
 * proposal lists: the player's sent list in Game.User.Proposals, and the neighbor's
 * neighborProposals. UpdateWidget turns that state into one visible control plus a localized
 * comment. Each server request locks the UI first, and either the success path or
 * ShowErrorMessageWindow unlocks it. After a success both lists are edited in place and
 * UpdateWidget runs again, so the view follows local data without a reload.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// 近所アバター操作ウィジェット.
/// </summary>
public class AvatarOperationNeighborWidget : AvatarOperationBase
{
	/// <summary>
	/// お見合いの提案がすでに最大数あるかどうかの値.
	/// </summary>
	private const int maxProposalNum = 10;
	
	[SerializeField] private UILabel commentLabel;								// コメントラベル
	[SerializeField] private UIButton proposeButton;							// 提案ボタン
	[SerializeField] private UIButton cancelButton;								// 提案キャンセルボタン
	[SerializeField] private UIButton giveupButton;								// お断りボタン
	[SerializeField] private GameObject cannotProposeObj;						// 提案不可能なときのオブジェクト

	private AvatarModel visitMyAvatar;											// 訪問する自分の家にいるアバター
	/// <summary>
	/// Its Sent list holds proposals the neighbor's avatars made, and its Received list holds
	/// proposals to them; success and removal edit it in place so later redraws see the change.
	/// </summary>
	private ProposalCollection neighborProposals;								// 近所のアバターに対する提案コレクション

	#region init, update

	/// <summary>
	/// Initialize the specified avatars and proposals.
	/// viewの作成を行う.
	/// </summary>
	/// <param name="neighborAvatar">Neighbor avatar.</param>
	public void Initialize(AvatarModel neighborAvatar, AvatarModel visitMyAvatar, ProposalCollection neighborProposals)
	{
		// Both fields are read by CheckProposeState, so they are assigned before the widget is
		// drawn.
		this.visitMyAvatar = visitMyAvatar;
		this.neighborProposals = neighborProposals;

		Initialize(neighborAvatar);
		UpdateWidget();
	}

	/// <summary>
	/// ウィジェットを更新する
	/// </summary>
	protected override void UpdateWidget()
	{
		var proposeState = CheckProposeState();

		// Everything is hidden first; each state in the switch then turns exactly one control back
		// on.
		proposeButton.gameObject.SetActive(false);
		cancelButton.gameObject.SetActive(false);
		giveupButton.gameObject.SetActive(false);
		cannotProposeObj.gameObject.SetActive(false);
		// The key ends in the enum member name, e.g. FullOffer gives ...ProposeState.FullOffer, so
		// renaming a member changes which text is looked up.
		commentLabel.text = Localization.Get(string.Format("AvatarOperationNeighborWidget.AvatarComment.ProposeState.{0}", proposeState.ToString()));

		switch(proposeState)
		{
			case ProposeState.Accept:
				cancelButton.gameObject.SetActive(true);
				break;
			case ProposeState.Worry:
				giveupButton.gameObject.SetActive(true);
				break;
			// These states keep the propose button visible but disabled, so no request can be
			// started.
			case ProposeState.Wait:
			case ProposeState.Refused:
			case ProposeState.OfferInvalid:
				proposeButton.gameObject.SetActive(true);
				proposeButton.isEnabled = false;
				break;
			case ProposeState.FullOffer:
				cannotProposeObj.SetActive(true);
				break;
			case ProposeState.OfferValid:
				proposeButton.gameObject.SetActive(true);
				proposeButton.isEnabled = true;
				break;
		}

		// 個人旅行中の提案ボタンは非活性へ
		if (avatar.IsVoyaging)
		{
			// Runs after the switch, so it also overrides OfferValid; on a hidden button it has no
			// visible effect.
			proposeButton.isEnabled = false;
		}
	}

	/// <summary>
	/// 提案の状態を確認し返す.
	/// </summary>
	/// <returns>The propose state.</returns>
	private ProposeState CheckProposeState()
	{
		// 結婚できないか、同性であるならば
		if (!visitMyAvatar.CanMarry || !avatar.CanMarry || visitMyAvatar.gender == avatar.gender)
		{
			// Checked first, so an ineligible or same-gender pair is OfferInvalid whatever
			// proposals exist.
			return ProposeState.OfferInvalid;
		}

		// 提案を送っているかどうか
		var proposedList = Game.User.Proposals.Sent.FindAll((m) => {
			return m.fromAvatarId == visitMyAvatar.id.Value;
		});
		// A proposal from this neighbor to the visiting avatar takes priority over anything the
		// visiting avatar has sent.
		var proposedMe = neighborProposals.Sent.Find((m) => {
			return m.fromAvatarId == avatar.id.Value && m.toAvatarId == visitMyAvatar.id.Value;
		});

		// 提案を受けているかどうか
		if (proposedMe != null)
		{
			if (proposedMe.Rejected)
			{
				return ProposeState.Refused;
			}

			return ProposeState.Wait;
		}
		else if (proposedList != null && proposedList.Count > 0)
		{
			var proposal = proposedList.Find((m) => {
				return m.toAvatarId == avatar.id.Value;
			});

			if (proposal == null)
			{
				// The visiting avatar already has a proposal out to someone else, so it cannot
				// propose here.
				return ProposeState.OfferInvalid;
			}
			else if (proposal.Pending)
			{
				// Pending leads to Accept (cancel button) and Hesitant to Worry (give-up button);
				// a proposal to this neighbor in any other status falls through to OfferValid.
				return ProposeState.Accept;
			}
			else if (proposal.Hesitant)
			{
				return ProposeState.Worry;
			}
		}
		else
		{
			// 提案が満杯なら
			var receivedNum = neighborProposals.Received.FindAll((m) =>{
				// Rejected ones do not count; e.g. 12 received with 3 rejected gives 9, below the
				// limit.
				return !m.Rejected;
			}).Count;
			if (receivedNum >= maxProposalNum)
			{
				return ProposeState.FullOffer;
			}

			// 主人公には提案できない
			if (avatar.IsHead)
			{
				// Only reached when the visiting avatar has sent nothing; a head avatar is never
				// offered.
				return ProposeState.OfferInvalid;
			}
		}
	
		// 提案できるなら
		return ProposeState.OfferValid;
	}

	#endregion

	#region UI events

	/// <summary>
	/// 提案ボタンを押す
	/// </summary>
    public void OnProposeButton()
    {
		// Role flags are tested in this order and the first true one wins; only an avatar with
		// none of them gets the real proposal flow, the others show a fixed reply and send
		// nothing.
		if (avatar.IsMaid)
		{
			ProposeMaid();
		}
		else if (avatar.IsPhysicalTeacher)
		{
			ProposePhysicalTeacher();
		}
		else if (avatar.IsBrainTeacher)
		{
			ProposeBrainTeacher();
		}
		else if (avatar.IsCharmTeacher)
		{
			ProposeCharmTeacher();
		}
		else if (avatar.IsAlmightyTeacher)
		{
			ProposeAlmightyTeacher();
		}
		else
		{
			ProposeNeighborAvatar();
		}
    }

	/// <summary>
	/// メイドへ提案する.
	/// </summary>
	private void ProposeMaid()
	{
		var actions = CreateMaidActions();
		var action = actions.Sample();

		AvatarConfirmWindow.GenerateOKAsMaid(Localization.Get(action.word), action.animationRequest);
	}

	/// <summary>
	/// メイドアクションのメッセージを作成する.
	/// </summary>
	/// <returns>The maid actions.</returns>
	private List<MaidAction> CreateMaidActions()
	{
		var actions = new List<MaidAction>();
		// MaidAction is a struct, so reusing one local works: each Add stores a copy of its
		// current fields.
		MaidAction action;

		action.word = "AvatarOperationNeighborWidget.Maid.Message1.Text";
		action.animationRequest = AnimationRequest.Avatar.Hate();
		actions.Add(action);

		action.word = "AvatarOperationNeighborWidget.Maid.Message2.Text";
		action.animationRequest = AnimationRequest.Avatar.Working();
		actions.Add(action);

		action.word = "AvatarOperationNeighborWidget.Maid.Message3.Text";
		action.animationRequest = AnimationRequest.Avatar.Hate();
		actions.Add(action);

		action.word = "AvatarOperationNeighborWidget.Maid.Message4.Text";
		action.animationRequest = AnimationRequest.Avatar.Skillful();
		actions.Add(action);

		action.word = "AvatarOperationNeighborWidget.Maid.Message5.Text";
		action.animationRequest = AnimationRequest.Avatar.Working3();
		actions.Add(action);

		action.word = "AvatarOperationNeighborWidget.Maid.Message6.Text";
		action.animationRequest = AnimationRequest.Avatar.Hate();
		actions.Add(action);

		return actions;
	}

	/// <summary>
	/// 体育教師へ提案する.
	/// </summary>
	private void ProposePhysicalTeacher()
	{
		AvatarConfirmWindow.GenerateOKAsPhysicalTeacher(Localization.Get("AvatarOperationNeightborWidget.PhysicalTeacher.Text"), AnimationRequest.Avatar.Hate());
	}

	/// <summary>
	/// 知教頭目へ提案する.
	/// </summary>
	private void ProposeBrainTeacher()
	{
		AvatarConfirmWindow.GenerateOKAsBrainTeacher(Localization.Get("AvatarOperationNeightborWidget.BrainTeacher.Text"), AnimationRequest.Avatar.Hate());
	}

	/// <summary>
	/// 魅力教頭目へ提案する.
	/// </summary>
	private void ProposeCharmTeacher()
	{
		AvatarConfirmWindow.GenerateOKAsCharmTeacher(Localization.Get("AvatarOperationNeightborWidget.CharmTeacher.Text"), AnimationRequest.Avatar.Hate());
	}

	/// <summary>
	/// 無双教師へ提案する.
	/// </summary>
	private void ProposeAlmightyTeacher()
	{
		AvatarConfirmWindow.GenerateOKAsAlmightyTeacher(Localization.Get("AvatarOperationNeightborWidget.AlmightyTeacher.Text"), AnimationRequest.Avatar.Hate());
	}

	/// <summary>
	/// 近所のアバターへ提案する.
	/// </summary>
	private void ProposeNeighborAvatar()
	{
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow");
		ui.Initialize(visitMyAvatar, avatar);
		ui.SetProposeView();

		ui.onOK = (AvatarModel a) => {
			// Uses the player's rank and the visited user's rank; a negative result sends nothing
			// and shows the visiting avatar's refusal instead.
			if (ProposalModel.AffinityPoint(visitMyAvatar, avatar, Game.User.Rank, IngameController.Instance.User.Rank) >= 0)
			{
				// Released in the Done handler, or by ShowErrorMessageWindow on conflict.
				SingletonBehaviour<UIManager>.Instance.Lock();

				ProposalModel.Create(visitMyAvatar.id.Value, avatar.id.Value, ProposalModel.Approach.Direct).Done(
					(proposal) => {
						SingletonBehaviour<UIManager>.Instance.Unlock();
						IngameController.Instance.Achieve(Model.MstAchievement.Categories.SendProposal);

						RequestSuccess(proposal);
				})
				.Conflict((err) => {
					ShowErrorMessageWindow(err);
				});
			}
			else
			{
				var commentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
				commentWindow.Initialize(visitMyAvatar, Localization.Get("AvatarOperationNeighborWidget.AvatarComment.RejectPropose.Comment"), Localization.Get("AvatarOperationNeighborWidget.AvatarComment.RejectPropose.Message"), AnimationRequest.Avatar.Hate());
				commentWindow.onClose = () =>
				{
					// 告白拒否チュートリアル(補完チュートリアル)を実行
					SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRebel);
				};
			}
		};
	}

	/// <summary>
	/// Requests the success.
	/// </summary>
	private void RequestSuccess(ProposalModel proposal)
	{
		// Adding to both lists lets CheckProposeState see the new proposal, so the UpdateWidget
		// call below redraws for it.
		Game.User.Proposals.Sent.Add(proposal);
		neighborProposals.Received.Add(proposal);

		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeRequestSuccessWindow>("AvatarListRequestSuccessWindow");
		ui.Initialize(visitMyAvatar, proposal.toAvatar);
		ui.OnDisappeared = () =>
		{
			// プレイヤーの補完チュートリアルが終わったタイミングで告白解説ダイアログチュートリアルを実行
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ProposeNeighbor);
		};

		UpdateWidget();
	}

	/// <summary>
	/// お断りボタン
	/// </summary>
	public void OnGiveupButton()
	{
		var window = ConfirmWindow.GenerateYesNo(Localization.Get("AvatarOperationNeighborWidget.AvatarComment.ConfirmGiveup.Message"), "AvatarListGiveUpWindow");
		window.onOK = (_) =>
		{
			SingletonBehaviour<UIManager>.Instance.Lock();
			// The visiting avatar's sent proposal to this neighbor, the one behind the Worry
			// state.
			var proposal = Game.User.Proposals.Sent.Find((m) => {
				return m.fromAvatarId == visitMyAvatar.id.Value && m.toAvatarId == avatar.id.Value;
			});

			// AddTo ties this request chain to the component's lifetime.
			proposal.Cancel().Done((_2) => {
				RemoveProposal();
			})
			.Conflict((err) => {
				ShowErrorMessageWindow(err);
			})
			.AddTo(this);
		};
	}
	
	/// <summary>
	/// 提案を削除する
	/// </summary>
	private void RemoveProposal()
	{
		// This is the unlock point for the give-up and free-cancel requests. All matching entries
		// leave both lists, so the redraw no longer sees any proposal between the pair.
		SingletonBehaviour<UIManager>.Instance.Unlock();
		neighborProposals.Received.RemoveAll((m) => {
			return m.fromAvatarId == visitMyAvatar.id.Value && m.toAvatarId == avatar.id.Value;
		});
		Game.User.Proposals.Sent.RemoveAll((m) => {
			return m.fromAvatarId == visitMyAvatar.id.Value && m.toAvatarId == avatar.id.Value;
		});
		UpdateWidget();
	}
	
	/// <summary>
	/// 提案のキャンセルボタン
	/// </summary>
	public void OnCancelButton()
	{
		// Crystal price of a paid cancel, shown by the window and later passed to applyMethod.
		var needCrystal = CrystalCalculator.ProposalCancel;
		var proposal = Game.User.Proposals.Sent.Find((m) => {
			return m.fromAvatarId == visitMyAvatar.id.Value && m.toAvatarId == avatar.id.Value;
		});

		// 提案キャンセルウィンドウを開く
		var cancelWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeCancelWindow>("AvatarListCancelWindow");
		cancelWindow.Initialize(visitMyAvatar, proposal, needCrystal);
		cancelWindow.onCancel = (a, p) => {
			SingletonBehaviour<UIManager>.Instance.Lock();
			proposal.Cancel().Done((_) => {
				// Charm from 1 upward never drops below 1: charm 5 gives max(4,1)=4, a drop of 1;
				// charm 1 gives max(0,1)=1, a drop of 0.
				var decreaseCharmParam = visitMyAvatar.ability.charm - Mathf.Max(visitMyAvatar.ability.charm - 1, 1);
				visitMyAvatar.ability.charm -= decreaseCharmParam;

				var dropCharmText = Localization.Format("OtherTerritoryDetailView.Param.Charm", decreaseCharmParam);
				var drop = SingletonBehaviour<UIManager>.Instance.GenerateUI<DropCharm>("DropCharm");
				drop.Initialize(dropCharmText, cancelButton.transform.position, UIPanel.nextUnusedDepth, SeType.Normal);

				RemoveProposal();
			})
			.Conflict((err) => {
				ShowErrorMessageWindow(err);
			});
		};
		// The paid cancel passes true to Cancel and costs no charm; after the local removal it
		// hands the crystal cost to the window's applyMethod.
		cancelWindow.onPay = (a, p, applyMethod) => {
			SingletonBehaviour<UIManager>.Instance.Lock();
			proposal.Cancel(true).Done((_) => {
				SingletonBehaviour<UIManager>.Instance.Unlock();
				RemoveProposal();

				applyMethod(needCrystal, Vector3.zero);
			})
			.Conflict((err) => {
				ShowErrorMessageWindow(err);
			});
		};
	}

	/// <summary>
	/// サーバから返ってきた文字列からエラーのポップアップウィンドウを出す
	/// </summary>
	/// <param name="err">Error.</param>
	private void ShowErrorMessageWindow(string err)
	{
		// Unlocks first because every caller locked the UI before its request.
		SingletonBehaviour<UIManager>.Instance.Unlock();
		// The server string becomes a dictionary read by the keys AvatarComment and WindowComment.
		var words = ProposalModel.ErrorMassageSplit(err);
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
		window.Initialize(visitMyAvatar, words["AvatarComment"], words["WindowComment"], AnimationRequest.Avatar.Hate());
	}
	#endregion

	#region private class

	/// <summary>
	/// 提案の状態.
	/// </summary>
	private enum ProposeState
	{
		/// <summary>
		/// Each member selects one control in UpdateWidget, and its name forms the comment
		/// localization key.
		/// </summary>
		Accept,
		Worry,
		Wait,
		Refused,
		FullOffer,
		OfferInvalid,
		OfferValid
	}

	/// <summary>
	/// 近所アバター提案ウィジェットのメイドアクション.
	/// </summary>
	private struct MaidAction
	{
		public string word;
		public AnimationRequest animationRequest;
	}

	#endregion
}
