/*
 * Sends a direct marriage proposal from avatar to toAvatar, another player's avatar, after a
 * confirmation window. The outcome is reported through the onOK and onError callbacks given to
 * Initialize. OnSendProposal opens the window, whose OK runs SendProposal; a request is made only
 * if the affinity check and the marriage check both pass.
 */
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// 結婚の提案を送るアバター操作.
/// </summary>
public class AvatarOperationSendProposal : AvatarOperationBase
{
	private AvatarModel toAvatar;
	private UserProfileModel to_player;

	private Action onOK; // OKボタンが押されたときの処理
    private Action<string> onError; // エラー発生時の処理

	#region init, update

	/// <summary>
	/// Initialize the specified fromAvatar, toAvatar, toPlayer, OnOK and OnError.
	/// </summary>
	/// <param name="from_avatar">提案する人.</param>
	/// <param name="to_avatar">される人.</param>
	/// <param name="to_player">Toplayer.</param>
	public void Initialize(AvatarModel from_avatar, AvatarModel to_avatar, UserProfileModel to_player, Action onOK, Action<string> onError)
	{
		// The proposer goes into the base class's avatar field, so Initialize must run before
		// OnSendProposal.
		avatar = from_avatar;
		toAvatar = to_avatar;
		this.to_player = to_player;
		this.onOK = onOK;
		this.onError = onError;
  	}

	public void OnSendProposal()
	{
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow");
		ui.Initialize(avatar, toAvatar);
		ui.SetProposeView();

		ui.onOK = SendProposal;
	}

	protected override void UpdateWidget(){}

	#endregion

	/// <summary>
	/// プロポーズ通信.
	/// </summary>
	/// <param name="avatar">プロポーズする人間.</param>
	private void SendProposal(AvatarModel avatar)
	{
		// Affinity is checked before age, so a pair failing both gets the refusal comment; in
		// neither case is a request sent or onOK or onError called.
		if (!IsValidAffinityPoint())
		{
			ShowHateCommentWindow(Localization.Get("AvatarOperationNeighborWidget.AvatarComment.RejectPropose.Comment"), Localization.Get("AvatarOperationNeighborWidget.AvatarComment.RejectPropose.Message"));
		}
		else if (!avatar.CanMarry)
		{
			ConfirmWindow.GenerateOK(Localization.Get("ConfirmArrangedMarriage.OverAge.Message"));
		}
		else
		{
			// On success the proposal is recorded and the success window shown before onOK runs;
			// on conflict the error window opens before onError.
			ProposalModel.Create(avatar.id.Value, toAvatar.id.Value, ProposalModel.Approach.Direct).WithLock().Done(
				(proposal) => {
					RequestSuccess(proposal);

					onOK();
			})
			.Conflict((err) => {
				ShowErrorMessageWindow(err);

				onError(err);
			});
		}
	}

	private bool IsValidAffinityPoint()
	{
		// Uses the player's rank and the other player's MstRank; a result of zero counts as valid.
		return ProposalModel.AffinityPoint(avatar, toAvatar, Game.User.Rank, to_player.MstRank) >= 0;
	}
	
	/// <summary>提案の送信に成功したときの処理.</summary>
	/// <param name="proposal">Proposal.</param>
	private void RequestSuccess(ProposalModel proposal)
	{
		Game.User.Proposals.Sent.Add(proposal);

		IngameController.Instance.Achieve(Model.MstAchievement.Categories.SendProposal);

		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeRequestSuccessWindow>("AvatarListRequestSuccessWindow");
		ui.Initialize(avatar, proposal.toAvatar);
	}

	/// <summary>
	/// 苦手なアバターのリテラルを表示する
	/// </summary>
	/// <returns>The hate comment window.</returns>
	private AvatarCommentWindow ShowHateCommentWindow(string comment, string text)
	{
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
		ui.Initialize(avatar, comment, text, AnimationRequest.Avatar.Hate());
		return ui;
	}

	/// <summary>
	/// サーバから返ってきた文字列からエラーのポップアップウィンドウを出す
	/// </summary>
	/// <param name="err">Error.</param>
	private void ShowErrorMessageWindow(string err)
	{
		var words = ProposalModel.ErrorMassageSplit(err);
		var window = ShowHateCommentWindow(words["AvatarComment"], words["WindowComment"]);
		// The supplemental tutorial is queued only when the error window closes.
		window.onClose = () =>
		{
			// 告白拒否チュートリアル(補完チュートリアル)を実行
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRebel);
		};
	}
}
