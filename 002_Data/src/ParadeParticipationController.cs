/*
 * Shows the friends who joined a parade participation as avatars walking to a fixed road point,
 * and handles the reward once the participation ends. Update compares the members by Id with those
 * already known, placing new avatars and sending leavers back. Once the participation is finished
 * or expired it sends everyone back and then spawns a reward icon, either at once or when the last
 * returning avatar is put down. Tapping the icon calls CollectReward, which receives the rewards
 * through the model, shows the result window and hands this controller to onRewardReceived. The
 * finished flag makes the end handling run only once.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;
using UniRx;
using UniPromise;

//パーティ参加の制御
public class ParadeParticipationController {

	//紐づいている貴族パーティー
	private ParadeParticipationModel participation;

	//現在参加しているメンバ
	private List<ParadeMemberModel> currentMembers = new List<ParadeMemberModel>();

	//参加しているアバター
	private List<AvatarControl> controls = new List<AvatarControl>();

	//報酬
	private FacilityProduct rewardIcon;

	public ParadeParticipationModel Participation{ get { return this.participation; } }

	public bool WaitingForReceiveReward { get { return this.rewardIcon != null; } }

	private bool finished;

	private Action<ParadeParticipationController> onRewardReceived;

	public ParadeParticipationController(ParadeParticipationModel participation, Action<ParadeParticipationController> onRewardReceived){
		this.participation = participation;
		this.onRewardReceived = onRewardReceived;
	}

	//更新する
	public void Update(bool immediate){
		if(finished) return;

		if(participation.IsFinished || participation.IsExpired) {
			finished = true;		

			var controls = UnassignAvatars(currentMembers, false);
			// With no avatar to send back, for example when no placed control was found, the
			// reward appears straight away.
			if(controls.Count <= 0){
				InstantiateReward();
			}
			else {
				//最後に配置するアバターの移動終了と同時に報酬を出す
				var last = controls.Last();
				var assistant = last.gameObject.AddComponent<FriendParadeReturner>();
				assistant.onPut = ()=> {
					// If layout editing is in progress when the last avatar is put down, no icon
					// is created here.
					if(IngameController.Layout.EditTarget != null) return;
					InstantiateReward();
				};
			}
			return;
		}

		//メンバーをチェックして更新
		var members = participation.Members;
		var appendedMembers = new List<ParadeMemberModel>();
		var removedMembers = new List<ParadeMemberModel>();
		// ToList fixes both diffs before currentMembers is changed below.
		appendedMembers = members.Where(p=> !currentMembers.Exists(cp => cp.Id == p.Id)).ToList();
		removedMembers = currentMembers.Where(cp => !members.Exists(p => p.Id == cp.Id)).ToList();

		UnassignAvatars(removedMembers, false);

		foreach(var model in appendedMembers)
		{
			// The member is recorded before its avatar resolves, so a repeat Update does not add
			// it twice.
			currentMembers.Add(model);

			if(model.IsButler){
				var avatar = AvatarManager.Avatars.GenerateHandoffButlerModel();
				AssignAvatar(avatar, immediate);
			}
			else{
				model.Avatar.Done(avatar=> AssignAvatar(avatar, immediate));
			}
		}
	}

	//紐づきを解除する
	public void Clear(){
		UnassignAvatars(currentMembers, true);
		currentMembers.Clear();

		if(this.rewardIcon != null){
			UnityEngine.Object.Destroy(rewardIcon.gameObject);
			this.rewardIcon = null;
		}

		this.participation = null;
		this.onRewardReceived = null;
	}



	//執事のAvatarModelを取得する
	private AvatarModel FindButler(){
		var control = controls.Find(c=> c.ModelData.IsButler);
		if(control == null) return null;

		return control.ModelData;
	}

	//複数のアバターを配置解除する
	private List<AvatarControl> UnassignAvatars(List<ParadeMemberModel> avatars, bool immediate){
		var list = new List<AvatarControl>();
		float delay = 0f;
		// A copy is walked because Update and Clear pass currentMembers itself, which the loop
		// removes from.
		foreach(var model in new List<ParadeMemberModel>(avatars)){
			currentMembers.Remove(model);
			
			AvatarControl control = null;
			if(model.IsButler){
				var butlerModel = FindButler();
				if(butlerModel == null){
					Debug.LogWarning("Butler is not found.");
					continue;
				}

				// delay++ gives the first avatar 0, the second 1 and so on; a missing butler is
				// skipped without using up a delay value.
				control = UnassignAvatar(butlerModel.id.Value, immediate, delay++);
			}
			else{
				control = UnassignAvatar(model.AvatarId.Value, immediate, delay++);
			}

			if(control != null)
				list.Add(control);
		}

		return list;
	}

	//アバターを配置する
	private void AssignAvatar(AvatarModel avatar, bool immediate){
		var target = FarmRoot.FixedObjects.SchoolRoad;
		var control = AvatarManager.Avatars.GenerateParadeParticipant(avatar, true);
		control.Assign(true);
		control.ModelData.Assign(AvatarModel.AssignType.Work, false);
		
		if(immediate){
			control.PutToTarget(target);
		}
		else{
			// The walk is staggered by the number already placed: the third avatar, with two
			// placed, gets 1.4.
			control.GoToTarget(target, controls.Count * 0.7f);
		}

		controls.Add(control);
		
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	//アバターを配置解除する
	private AvatarControl UnassignAvatar(int avatarId, bool immediate, float delay){
		var control = controls.Find(c=> c.ModelData.id == avatarId);
		// When no placed control has this id nothing is returned, and UnassignAvatars leaves it
		// out of its list.
		if(control == null) return null;
		controls.Remove(control);
		control.ResetAnimator();
		control.Unassign();
		control.ModelData.Unassign();
		control.ReturnToStartPoint(null, immediate, delay);
		
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
		return control;
	}

	//報酬アイコンを生成する
	private void InstantiateReward(){
		var rewardGo = FarmRoot.FixedObjects.Parade.FootStool.ParticipationRewardIconPos.GetEmptyProductionPoint();
		rewardIcon = FacilityProduct.InstantiateTo(rewardGo.transform);
		rewardIcon.InitializeWithPath("Icons/Item/Reward_00", _=> CollectReward());
	}

	//報酬を回収する
	public void CollectReward(){
		// Nothing happens when ParadeManager.CheckVisible fails; the icon stays for a later tap.
		if(!ParadeManager.CheckVisible()) return;

		participation.ReceiveRewards()
		.WithLock(UIManager.LockType.Normal)
		.Done(result=>{
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeFriendResultWindow>();
			window.Initialize(result);
			// The icon is removed only on success; on a conflict it stays so the player can try
			// again.
			UnityEngine.Object.Destroy(rewardIcon.gameObject);
			onRewardReceived.Invoke(this);
		})
		.Conflict(message=>{
			ConfirmWindow.GenerateOK(message);
		})
		.AddTo(rewardIcon.gameObject);

	}
}
