/*
 * Runs two tutorial flows for the player: the main scenario of scenes and step groups while the
 * user is still in tutorial, and supplemental tutorials found by category in data. Initialize must
 * run first; it builds the scenario from the user's tutorial state, attaches saved supplemental
 * models and tracks layout editing. Callers invoke EnterTutorialStep when a step should start and
 * CompleteOneStep when it ends. Entering may lock input and move the camera before
 * BeginTutorialStep runs, and completing advances through NextStep, which can chain straight into
 * the next step or finish everything. While steps run, field object colliders are disabled except
 * for an allowed target, and avatar ages stay frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tutorial;
using UniRx;
using UnityEngine;

/// <summary>
/// ゲーム内TutorialManager
/// </summary>
public class TutorialManager : SingletonBehaviour<TutorialManager>
{
	[SerializeField]
	UIFont supplementalTutorialFont;

	/// <summary>補足チュートリアルアクションの各種デフォルト値</summary>
	[SerializeField]
	List<SupplementalTutorialActionDefaultParams> actionDefaultParams;

	/// <summary>アクティベート状態</summary>
	public bool ActiveSupplemental { get; set; }

	/// <summary>レイアウト編集状態</summary>
	bool layoutState;

	///<summary>チュートリアルの情報</summary>
	[SerializeField]
	TutorialData data;

	UserModel user;
	Scenario scenario;
	/// <summary>
	/// True after a step has moved the camera. Later steps skip the camera move unless
	/// CameraFocusForce is set.
	/// </summary>
	bool focused;
	/// <summary>
	/// Field objects gathered by the last LockAllFieldObject call. OnAllTutorialCompleted reads
	/// them, and UnlockAllFieldObject clears them.
	/// </summary>
	FieldObject[] fos;
	/// <summary>
	/// An empty unlock list, so the parameterless lock disables every collider without allocating.
	/// </summary>
	readonly GameObject[] cachedEmpty = new GameObject[0];

	public void AttachFont(GameObject ui)
	{
		// Inactive labels are included, so hidden parts of the UI also get the font.
		var labels = ui.GetComponentsInChildren<UILabel>(true);

		foreach (var label in labels) {
			label.bitmapFont = supplementalTutorialFont;
		}
	}

	void InitializeSupplemental(UserModel user)
	{
		// Saved models whose category has no entry in data are ignored.
		foreach (var supplemental in user.supplementalTutorials) {
			var supple = FindSupplementalTutorial(supplemental.Category);
			if (supple != null) {
				supple.Model = supplemental;
			}
		}

		ActiveSupplemental = true;
		layoutState = false;
		// layoutState follows whether the ingame state is LayoutEdit. The subscription ends with
		// this component.
		IngameController.Instance.ReactiveState
			.Subscribe(state => layoutState = (state == IngameController.SceneState.State.LayoutEdit))
			.AddTo(this);
	}

	/// <summary>
	/// 補足チュートリアルを検索
	/// カテゴリから SupplementalTutorial オブジェクトを検索する
	/// </summary>
	public SupplementalTutorial FindSupplementalTutorial(SupplementalTutorialModel.Categories category)
	{
		return data.supplements.Find(s => (s.category == category));
	}

	/// <summary>
	/// 指定したチュートリアルを行ったか
	/// </summary>
	public bool IsShowed(SupplementalTutorialModel.Categories category)
	{
		var supple = FindSupplementalTutorial(category);

		// The category must exist in data, since the lookup result is dereferenced.
		return supple.IsIncompleted == false;
	}

	/// <summary>
	/// 補足チュートリアルを挿入
	/// </summary>
	public void Insert(SupplementalTutorialModel.Categories category, Action callback = null, bool extraTerm = true)
	{
		// With extraTerm false, no tutorial runs and the callback fires at once.
		if (extraTerm == false) {
			if (callback != null) {
				callback();
			}

			return;
		}

		var supple = FindSupplementalTutorial(category);
		// Assigning replaces any callback set by an earlier Insert for the same category.
		supple.OnCompleted = callback;

		// 開始失敗した場合、終了イベントは呼ばれない
		if (supple.EnterTutorial() == false && callback != null) {
			callback();
		}
	}

	/// <summary>
	/// カテゴリに登録された順番に補足チュートリアルを表示する
	/// </summary>
	/// <param name="categories">対象カテゴリ</param>
	/// <param name="allFinish">全ての補足チュートリアルが終わったら呼ばれるコールバック</param>
	public void ShowInOrderSupplementalTutorial(List<SupplementalTutorialModel.Categories> categories, Action allFinish = null)
	{
		StartCoroutine(InOrderSupplementalTutorial(categories, allFinish));
	}

	IEnumerator InOrderSupplementalTutorial(List<SupplementalTutorialModel.Categories> categories, Action allFinish = null)
	{
		// 補足チュートリアルを出すための条件が整うまで待つ
		while (WaitShow()) {
			yield return null;
		}

		if (categories.Count > 0) {
			var index = 0;
			var show = false;
			bool finish;

			// Each category runs to completion before the next: its before action, then the
			// tutorial, then its after action. Categories already completed skip both actions but
			// still pass through Insert.
			while (categories.Count > index) {
				if (show == false) {
					show = true;

					var category = categories[index];

					// Captured before the tutorial runs, so the after action runs exactly when the
					// before action did.
					var startFlag = FindSupplementalTutorial(category).IsIncompleted;

					if (startFlag) {
						yield return StartCoroutine(BeforeSupplementTutorialAction(category));
					}

					// チュートリアルを表示して、終了までループ
					finish = false;
					Insert(category, () => { finish = true; });
					// The coroutine advances only once Insert's callback runs, either on
					// completion or at once if the tutorial fails to start.
					while (finish == false) {
						yield return null;
					}

					if (startFlag) {
						yield return StartCoroutine(AfterSupplementalTutorialAction(category));
					}

					++index;
					show = false;
				}
			}
		}

		if (allFinish != null) {
			allFinish();
		}
	}

	/// <summary>
	/// Keeps supplemental tutorials waiting while they are deactivated, during layout edit, or
	/// while a layout edit target is selected.
	/// </summary>
	bool WaitShow()
	{
		if (ActiveSupplemental == false) {
			return true;
		}

		if (layoutState) {
			return true;
		}

		if (IngameController.Layout.EditTarget != null) {
			return true;
		}

		return false;
	}

	IEnumerator BeforeSupplementTutorialAction(SupplementalTutorialModel.Categories category)
	{
		// Only categories mapped to ChaseCamera get a before action; all others proceed
		// immediately.
		if (SupplementalTutorialModel.CATEGORY_ACTION_DIC.ContainsKey(category)) {
			var actionCategory = SupplementalTutorialModel.CATEGORY_ACTION_DIC[category];
			switch (actionCategory) {
			case SupplementalTutorialModel.ActionCategory.ChaseCamera:
				yield return StartCoroutine(ChaseCameraBeforeSupplementalTutorial(category));
				break;
			}
		}
	}

	IEnumerator AfterSupplementalTutorialAction(SupplementalTutorialModel.Categories category)
	{
		// Only MaidAppeared has an after action, which calls the nursery maid avatar with false.
		switch (category) {
		case SupplementalTutorialModel.Categories.MaidAppeared:
			SingletonBehaviour<FacilityManager>.Instance.Nursery.CallMaidAvatar(false);
			yield return null;
			break;
		}
	}

	IEnumerator ChaseCameraBeforeSupplementalTutorial(SupplementalTutorialModel.Categories category)
	{
		// カメラ追従後のコールバックフラグ
		bool finish = false;

		// カメラ自動追従はユーザが操作可能にしているとバグる
		IngameController.Instance.LockInput();
		// Input is locked and UI closed before the camera moves. For MaidAppeared, finish is set
		// by the maid's move callback; for University, it is set by camera arrival.
		SingletonBehaviour<UIManager>.Instance.CloseAllUI();

		switch (category) {
		case SupplementalTutorialModel.Categories.MaidAppeared:{
			// A ChaseCamera default entry for this category must exist, because moveToPosition is
			// read from it.
			var defaultParams =
				actionDefaultParams.Find(p =>
					(p.category == category) &&
					(p.actionCategory == SupplementalTutorialModel.ActionCategory.ChaseCamera));

			var nursery = SingletonBehaviour<FacilityManager>.Instance.Nursery;

			// メイドを呼び出して、オペレータを指定位置に移動するように指示をする
			nursery.CallMaidAvatar(false, defaultParams.moveToPosition, () => { finish = true; });

			// カメラ追従開始
			SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(nursery.MaidAvatar.transform);

			break;
		}
		case SupplementalTutorialModel.Categories.University:
			var university = FarmRoot.FixedObjects.GetUniversity();
			SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(
				university.transform,
				() => { finish = true; });
			break;
		default:
			yield break;
		}

		// カメラ追従終了待ち
		while (finish == false) {
			yield return null;
		}

		// After finish, a one-second pause comes before input is unlocked.
		yield return new WaitForSeconds(1.0f);

		// ユーザが操作可能に戻す
		IngameController.Instance.UnlockInput();
	}

	/// <summary>
	/// チュートリアルを完了しているかで、並べ替えた SupplementalTutorialModel リストを取得する
	/// </summary>
	public List<SupplementalTutorialModel> GetSortedSupplementalTutorialModels()
	{
		// Sorts a copy, leaving the user's list in its order, by ascending sortPriority of each
		// category's data entry. Every category must exist in data.
		var list = new List<SupplementalTutorialModel>(IngameController.Instance.User.supplementalTutorials);

		list.Sort((l, r) => {
			var lSorter = data.supplements.Find(s => s.category == l.Category);
			var rSorter = data.supplements.Find(s => s.category == r.Category);
			return lSorter.sortPriority - rSorter.sortPriority;
		});

		return list;
	}

	#region properties
	/// <summary>現在進行中のシナリオ</summary>
	public Scene CurrentScene { get { return scenario.CurrentScene; } }
	/// <summary>現在進行中のステップ</summary>
	public StepGroup CurrentStepGroup { get { return CurrentScene.CurrentStepGroup; } }
	public bool InTutorial { get { return user.InTutorial; } }
	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="user">プレイヤーのデータ</param>
	public void Initialize(UserModel user)
	{
		// Resets focused so the next ingame step moves the camera again.
		this.user = user;
		scenario = new Scenario(data.scenario, user.TutorialState);
		focused = false;

		InitializeSupplemental(user);

		// Users past the tutorial no longer need the tutorial asset database.
		if (!InTutorial) {
			ClearTutorialAssetDB();
		}
	}

	/// <summary>
	/// チュートリアルで利用してた TutorialAssetDB を削除
	/// </summary>
	public void ClearTutorialAssetDB()
	{
		// Does nothing without a TutorialAssetDB; otherwise clears it and removes it from the
		// shared list.
		if (!SharedDB.Contains<TutorialAssetDB>()) {
			return;
		}

		TutorialAssetDB db = SharedDB.Find<TutorialAssetDB>();
		db.ClearDB();
		SingletonBehaviour<SharedDB>.Instance.dbs.Remove(db);
	}

	/// <summary>
	/// チュートリアル開始時にロードすべきシーンの名前
	/// </summary>
	public string GetTutorialSceneName()
	{
		// Only GachaEnd and AvatarCreateStart map to their own scenes. Every other state, and any
		// user out of tutorial, loads Ingame.
		if (!InTutorial) {
			return "Ingame";
		}

		switch(user.TutorialState) {
		case TutorialStates.GachaEnd:	return "Prologue";
		case TutorialStates.AvatarCreateStart:	return "AvatarCreate";
		default:						return "Ingame";
		}
	}

	/// <summary>
	/// ある一つのステップを開始すべき場面で必ず呼ぶ
	/// </summary>
	[ContextMenu("EnterTutorialStep")]
	public void EnterTutorialStep()
	{
		if (!InTutorial) return;
		Debug.Log(string.Format("<color=yellow>Tutorial Step Start</color> - [Scene]<color=cyan>{0}</color> [Step]<color=cyan>{1}</color>", CurrentScene.Title, CurrentStepGroup.Topic));

		// Ages are frozen at each step entry, and UnfixAvatarAge later rebuilds birthdays from
		// these values.
		FixAvatarAge();

		if (CurrentStepGroup.IsIngameRequired) {
			// 一時的にカメラを動かす可能性があるのでユーザー操作を制限
			if (!focused || CurrentStepGroup.CameraFocusForce) {
				IngameController.Instance.LockInput();

				var target = CurrentStepGroup.Target.GetObject();
				// With no target the step begins at once, without moving the camera.
				if (target != null) {

					var focus = new FollowCamera.Target(target.transform, (Vector3)CurrentStepGroup.CameraOffset);

					if (CurrentStepGroup.CameraFixZoom) {
						SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(focus, CurrentStepGroup.CameraFixZoomSize, BeginTutorialStep);
					}	else {
						SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(focus, BeginTutorialStep);
					}

					focused = true;
				} else {
					BeginTutorialStep();
				}
				// With a target, BeginTutorialStep runs later, as the camera-arrival callback.
				return;
			}
		}

		BeginTutorialStep();
	}

	void BeginTutorialStep()
	{
		// When the target is not unlocked, null is passed, which matches no field object, so every
		// collider is disabled.
		GameObject unlockTarget = CurrentStepGroup.IsUnlockTarget ? CurrentStepGroup.Target.GetObject() : null;
		LockAllFieldObject(unlockTarget);

		if (CurrentStepGroup.IsShowPopup) {
			CurrentStepGroup.ShowPopup();
		}

		if (CurrentStepGroup.IsIngameRequired) {
			// カメラの状態を戻してユーザー操作を開放
			IngameController.Instance.UnlockInput();
			// Releases the input lock from EnterTutorialStep and returns to the drag camera.
			SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

			if (CurrentStepGroup.IsShowIndicator) {
				var target = CurrentStepGroup.Target.GetObject();
				var direction = Indicator.Direction.Down;
				Indicator.LabelType labelType = CurrentStepGroup.LabelType;
				Tutorial.IndicatorFactory.GenerateForField(target, null, direction, labelType);
			}

			if (CurrentStepGroup.IsShowFieldButler) {
				CurrentStepGroup.ShowFieldButler();
			}
		}

		// Every TutorialEventMediator in the scene is told that the step started.
		var events = FindObjectsOfType(typeof(TutorialEventMediator)) as TutorialEventMediator[];
		foreach (var ev in events)
			ev.EnterTutorial(CurrentScene, CurrentStepGroup);
	}

	/// <summary>
	/// ステップを一つ完遂したら必ず呼ぶ
	/// </summary>
	[ContextMenu("CompleteOneStep")]
	public void CompleteOneStep()
	{
		if (!InTutorial) return;
		Debug.Log(string.Format("<color=yellow>Tutorial Step Complete</color> - [Scene]<color=cyan>{0}</color> [Step]<color=cyan>{1}</color>", CurrentScene.Title, CurrentStepGroup.Topic));

		// Teardown runs before NextStep, so exit notifications still see the finishing scene and
		// step group.
		LockAllFieldObject();
		Tutorial.IndicatorFactory.RemoveAll();
		CurrentStepGroup.HideFieldButler();
		CurrentStepGroup.Target.Cleanup();

		var events = FindObjectsOfType(typeof(TutorialEventMediator)) as TutorialEventMediator[];
		foreach (var ev in events)
			ev.ExitTutorial(CurrentScene, CurrentStepGroup);

		NextStep();
	}

	void NextStep()
	{
		// 自動進行のフラグを、以降に触るデータを操作してしまう前に控えておく
		var nextOnComplete = CurrentStepGroup.IsNextOnComplete;
		// チュートリアルを進める
		CurrentScene.NextStepGroup();

		// Finishing a scene advances the scenario and records one completed scene on the user.
		// Finishing the scenario ends the tutorial without entering another step.
		if (CurrentScene.IsFinished) {
			NextScene();

			if (scenario.IsFinished) {
				OnAllTutorialCompleted();
				return;
			}
		}

		// 必要なら実行
		if (nextOnComplete) {
			// Steps flagged to continue start at once; others wait for an outside
			// EnterTutorialStep call.
			EnterTutorialStep();
		}
	}

	void NextScene()
	{
		scenario.NextScene();
		user.TutorialCompleteOne();
	}

	void OnAllTutorialCompleted()
	{
		// 機能の解禁に合わせてフィールドオブジェクトの演出を更新
		var roulette = Array.Find(fos, fo => fo is Roulette) as Roulette;
		// Shine and effect updates apply only to such objects that are found in fos and active.
		if (roulette != null && roulette.gameObject.activeSelf) {
			roulette.UpdateShine();
		}
		var slotMachine = Array.Find(fos, fo => fo is SlotMachine) as SlotMachine;
		if (slotMachine != null && slotMachine.gameObject.activeSelf) {
			slotMachine.UpdateShine();
		}
		var luckyBagShop = Array.Find(fos, fo => fo is LuckyBagShop) as LuckyBagShop;
		if (luckyBagShop != null && luckyBagShop.gameObject.activeSelf) {
			luckyBagShop.UpdateEffects();
		}
		var costumeDonation = Array.Find(fos, fo => fo is CostumeDonation) as CostumeDonation;
		if (costumeDonation != null && costumeDonation.gameObject.activeSelf) {
			costumeDonation.UpdateEffects();
		}

		// 全てのフィールドオブジェクトの当たり判定を有効に戻す
		UnlockAllFieldObject();

		// Avatar ages resume counting only after the tutorial ends.
		UnfixAvatarAge();

		// 永続ステータスを変更
		user.TutorialCompleteAll();

		// IngameUI再設置
		IngameController.Instance.IngameUIRoot.ForceShineRankIcon();

		SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_etc_achievement", 1f, 1f);

		var balloon = FarmRoot.FixedObjects.GetBalloon();
		if (balloon != null) {
			balloon.Shine(true);
		}
		var train = FarmRoot.FixedObjects.GetTrain();
		if (train != null && EvtBusiness.Exist && EvtBusiness.Current.IsActive) {
			train.Shine(true);
		}

		var mailboxFacility = SingletonBehaviour<FacilityManager>.Instance.Mailbox;
		mailboxFacility.UpdateView();

		// チュートリアル終了時にロックしていた教師メイドを全解放
		AvatarManager.VisitedAvatars.InitializeTeacher(true);

		// FoxにLTVを送信
		FoxHelper.SendLtv(NativeConfig.FoxPlugin.CVPOINT_ID_TUTORIAL);
		// Reports tutorial completion to the tracking helpers.
		MetapsHelper.TrackEventTutorialComplete();
		FaceBookHelper.AppEventTutorialComplete();
		AdjustHelper.AppEventTutorialComplete();
	}

	/// <summary>
	/// 渡されたフィールドオブジェクト以外のすべてのオブジェクトの当たり判定を無効化する
	/// </summary>
	public void LockAllFieldObject()
	{
		LockAllFieldObject(cachedEmpty);
	}

	public void LockAllFieldObject(GameObject unlockObj)
	{
		LockAllFieldObject(new GameObject[] { unlockObj });
	}

	public void LockAllFieldObject(params GameObject[] unlockObjArray)
	{
		// Without a FarmRoot nothing changes, and fos keeps its previous value.
		if (!SingletonBehaviour<FarmRoot>.Exist) {
			return;
		}

		// fos is refreshed on every call, and objects without a Collider2D are skipped.
		fos = SingletonBehaviour<FarmRoot>.Instance.gameObject.GetComponentsInChildren<FieldObject>();

		foreach (var fo in fos) {
			if (fo.GetComponent<Collider2D>() == null) continue;
			// A collider stays on only if its object is in the unlock list.
			fo.GetComponent<Collider2D>().SetEnabled(Array.Exists(unlockObjArray, u => u == fo.gameObject));
		}
	}

	void UnlockAllFieldObject()
	{
		if (fos == null) {
			return;
		}

		foreach (var fo in fos) {
			if (fo.GetComponent<Collider2D>() == null) continue;
			fo.GetComponent<Collider2D>().SetEnabled(true);
		}
		// Cleared, so a second call does nothing.
		fos = null;
	}

	void FixAvatarAge()
	{
		foreach (var worker in SingletonBehaviour<AvatarManager>.Instance.Workers) {
			// Stores each avatar's current age in fixedAge. UnfixAvatarAge needs every value set,
			// because it reads fixedAge.Value.
			worker.fixedAge = worker.Age;
		}

		foreach (var unworker in SingletonBehaviour<AvatarManager>.Instance.Unworkers) {
			unworker.fixedAge = unworker.Age;
		}
	}

	void UnfixAvatarAge()
	{
		foreach (var worker in SingletonBehaviour<AvatarManager>.Instance.Workers) {
			// The birthday is set fixedAge game years before now: a fixedAge of 3 with a GameYear
			// of 600 seconds gives a birthday 1800 seconds ago.
			worker.birthday = GameTime.Now.AddSeconds(-1 * (worker.fixedAge.Value * Game.Config.GameYear));
			worker.fixedAge = null;
		}

		foreach (var unworker in SingletonBehaviour<AvatarManager>.Instance.Unworkers) {
			unworker.birthday = GameTime.Now.AddSeconds(-1 * (unworker.fixedAge.Value * Game.Config.GameYear));
			unworker.fixedAge = null;
		}
	}
}
