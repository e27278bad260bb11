/*
 * Plays the proposal-rejected cut-in for two avatars as a sequence step: Initialize stores the
 * pair and an optional reject message id, and Flow shows the window and waits until it closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceMarriageFail : SequenceBase {
	protected AvatarModel fromAvatar;
	protected AvatarModel toAvatar;
	protected int? mstRejectMessageId;

	public void Initialize(AvatarModel from, AvatarModel to, int? mstRejectMsgId = null){
		this.fromAvatar = from;
		this.toAvatar = to;
		this.mstRejectMessageId = mstRejectMsgId;
	}

	protected override IEnumerator Flow(){
		yield return PlayFailCutin();
	}

	//スキンをカットイン用に付け替える
	protected IEnumerator PlayFailCutin(){
		//拒否カットインの終了を待つ
		var finish = false;
		var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinProposeFail");
		cutin.InitializeProposalReject(fromAvatar, toAvatar, mstRejectMessageId);
		// The close callback sets the flag, and the loop yields one frame at a time until then.
		cutin.onWindowClose = ()=> finish = true;

		while(!finish)
			yield return null;
	}
}
