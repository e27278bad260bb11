/*
 * Keeps the avatars standing in the parade line in step with the parade's member list. Update
 * compares that list with the known members by Id, unassigns avatars of members who left, places
 * avatars for new ones, then gives every placed control its line index. The controls list is the
 * shared state: its order is each avatar's slot, and cheering, slot reset and tap handling all
 * walk it. Clear unassigns everyone and drops the parade, so Update must not run after it.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;

//パレード参加用コントローラ
public class ParadeMembersController{

	//紐づいているパレード
	private ParadeModel parade;
	public ParadeModel Parade{
		get{ return this.parade; }
	}

	//参加しているメンバー
	private List<ParadeMemberModel> currentMembers = new List<ParadeMemberModel>();

	//参加しているアバター
	private List<AvatarControl> controls = new List<AvatarControl>();
	public int MembersCount{ get{ return this.controls.Count; } }

	public ParadeMembersController(ParadeModel parade){
		this.parade = parade;
	}

	//参加者一覧を更新する
	public void Update(){
		//メンバーをチェックして更新
		var members = parade.Members;
		// The diffs are lazy queries; reading a snapshot lets the loop below remove from
		// currentMembers while removed is still being enumerated.
		var copy = new List<ParadeMemberModel>(currentMembers);
		var appended = members.Where(p=> !copy.Exists(cp=> cp.Id == p.Id));
		var removed = copy.Where(cp => !members.Exists(p=> p.Id == cp.Id));

		foreach(var model in removed){
			currentMembers.Remove(model);
			UnassignAvatar(model, false);
		}

		foreach(var model in appended)
		{
			FetchAndAssign(model);
		}


		// Only controls already placed get an index here; one whose Avatar promise resolves later
		// is indexed on a later Update.
		PrepareAssignedControls();
	}

	public void Clear(){
		// Clear removes avatars with immediate true, while members leaving during Update pass
		// false.
		foreach(var model in currentMembers)
			UnassignAvatar(model, true);

		currentMembers.Clear();

		this.parade = null;
	}

	//パレードがスタートした
	public void OnStartParade(){
		// Avatars placed before the start were assigned with the parade's started flag false, so
		// they are switched over here.
		foreach(var control in controls)
			control.Assign(true);
	}


	//モデルを取得して割り当てる
	private void FetchAndAssign(ParadeMemberModel member){
		currentMembers.Add(member);

		//仮のAvatarModelを取得する
		if(member.IsButler){
			var avatar = AvatarManager.Avatars.GenerateHandoffButlerModel();
			AssignAvatar(avatar, member.IsForeign);
		}
		else{
			// The member is already in currentMembers, so a later Update will not fetch it again
			// while this promise is pending.
			member.Avatar.Done(m=> AssignAvatar(m, member.IsForeign));
		}
	}

	//現在配置されているコントロールにパレード用のアニメを適用する
	private void PrepareAssignedControls(){
		for(int i = 0; i < controls.Count; i++){
			controls[i].ParadeStatusAssign(i);
		}
	}


	//執事のAvatarModelを取得する
	private AvatarModel FindButler(){
		// Butler members are matched through the IsButler flag of a placed model rather than an
		// id; the first match is returned, or null if none is placed.
		var control = controls.Find(c=> c.ModelData.IsButler);
		if(control == null) return null;

		return control.ModelData;
	}

	//貴族を応援するコントローラを生成する
	public void PrepareCheering(ParadeNobleModel noble){
		foreach(var control in controls){
			// Entries whose object has been destroyed are skipped as well as null ones.
			if(control == null) continue;
			if(control.gameObject == null) continue;
			var cheerController = control.gameObject.AddComponent<ParadeCheerController>();
			cheerController.Initialize(noble);
		}
	}

	//貴族への応援コントローラを破棄してアバターを通常状態に戻す
	public void ResetCheering(){
		foreach(var control in controls){
			if(control == null) continue;
			if(control.gameObject == null) continue;
			var cheerController = control.gameObject.GetComponent<ParadeCheerController>();
			if(cheerController == null) continue;
			UnityEngine.Object.Destroy(cheerController);
		}
	}

	//アバターをパレード配置に戻す
	public void ResetAvatarPoint(){
		for(int i = 0; i < controls.Count; i++){
			// Index i is the same slot number PrepareAssignedControls handed out, so avatars go
			// back to their line places.
			controls[i].ParadeCheerReset(i);
		}
	}


	//参加アバターを配置する
	private void AssignAvatar(AvatarModel avatar, bool isForeign){
		// The avatar visiting the scene is never put in the line, so it gets no control and takes
		// no slot.
		if(SceneContext.visitingAvatar != null && avatar.id == SceneContext.visitingAvatar.id)
			return;

		// The slot is the count before adding, so the first avatar takes point 0, the second point
		// 1, and so on.
		var target = FarmRoot.ParadeGuide.GetMembersPoint(controls.Count);
		var control = AvatarManager.Avatars.GenerateParadeParticipant(avatar, isForeign);
		control.Assign(parade.IsStarted);
		control.ModelData.Assign(AvatarModel.AssignType.Work, false);
		control.PutToTarget(target);
		control.ParadeStatusNoisy();
		control.extraTapTrigger = OnAvatarTap;
		controls.Add(control);
		
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	//参加アバターを配置を解除する
	private void UnassignAvatar(ParadeMemberModel member, bool immediate){
		int avatarId;

		if(member.IsButler){
			var butlerModel = FindButler();
			if(butlerModel == null){
				Debug.LogWarning("Butler is not found.");
				return;
			}

			avatarId = butlerModel.id.Value;
		}
		else{
			avatarId = member.AvatarId.Value;
		}
		
		var control = controls.Find(c=> c.ModelData.id == avatarId);
		if(control == null) return;

		controls.Remove(control);
		control.ResetAnimator();
		control.Unassign();
		control.ModelData.Unassign();
		control.extraTapTrigger = null;
		control.ParadeStateReturn(member, immediate);
		
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	//アバターがタップされた
	private void OnAvatarTap(bool isHome, AvatarControl control){
		// The menu opens only for home taps on an avatar that is not cheering at the moment.
		if(!isHome) return;

		var cheerComponent = control.GetComponent<ParadeCheerController>();
		if(cheerComponent != null) return;

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeMenuWindow>();
		window.InitializeAsMember();

	}
}
