/*
 * Owns one noble's troop object in the parade and moves it through a small state machine: Default,
 * then Enter or Put to reach Wait, then Exit, and Destroyed once the troop has left and been
 * destroyed. The constructor loads the troop prefab for the noble type, gives only knights a
 * shield, and ties the boss animation to the noble's emotion and the boss badge to the unread
 * delivery count. An Exit asked for before the troop reaches Wait is stored and replayed by Enter
 * on arrival. Taps on the boss reach onTap only while EnableTap is true.
 */
using UnityEngine;
using UniRx;

public class ParadeTroopsHandler {
	protected enum State{
		Default,
		Enter,
		Wait,
		Exit,
		Destroyed
	}

	protected ParadeNobleModel noble;
	public ParadeNobleModel Noble { get{ return noble; } }
	protected System.Action<bool, ParadeAvatarControl> onTap;

	public bool IsWaiting { get{ return state == State.Wait; } }
	public bool EnableTap { get; set; }

	/// <summary>
	/// Holds only the badge subscription, so ClearIcon can stop badge updates while the emotion
	/// animation keeps following the noble.
	/// </summary>
	private CompositeDisposable disposables = new CompositeDisposable();

	protected ParadeTroopsHandler() {}

	public ParadeTroopsHandler(ParadeNobleModel noble, System.Action<bool, ParadeAvatarControl> onTap){
		this.noble = noble;
		this.onTap = onTap;

		//部隊の生成と初期化
		Troops = InstantiateTroops(noble.NobleType);
		var shield = (noble.NobleType == ParadeNobleType.Knight);
		Troops.Initialize(shield);

		//貴族の感情の監視
		noble.ObserveEveryValueChanged(n=> n.CurrentEmotion).Subscribe(emotion => {
			Troops.ChangeBossAnimation(AnimationRequest.Parade.FromEmotion(emotion));
		}).AddTo(Troops.gameObject);

		//プレゼント未読にともなってバッジの状態を更新する
		noble.ObserveEveryValueChanged(n => n.UnreadFriendDeliveryCount).Subscribe(count=> {
			UpdateFriendDeliveryBadge(count);
		}).AddTo(disposables).AddTo(Troops.gameObject);
	}

	//配置が初期位置に来た
	private System.Action onExitArrived;


	//配置が消えた
	private System.Action onExitPassed;

	//退場の際に歓声を上げるか
	private bool cheering;

	//現在のステータス
	protected State state = State.Default;

	//退場の指示が来たことあるか
	protected bool exitCalled = false;

	public ParadeTroops Troops { get; protected set; }

	//パレードで使う部隊を生成する
	protected ParadeTroops InstantiateTroops(ParadeNobleType nobleType){

		switch(noble.NobleType){
		case ParadeNobleType.Knight  :	return InstantiateTroops("KnightTroops");
		case ParadeNobleType.Minister:	return InstantiateTroops("MinisterTroops");
		case ParadeNobleType.Princess:	return InstantiateTroops("PrincessTroops");
		case ParadeNobleType.Prince		:	return InstantiateTroops("PrinceTroops");
		case ParadeNobleType.Prince2	:	return InstantiateTroops("Prince2Troops");
		case ParadeNobleType.Queen	  :	return InstantiateTroops("QueenTroops");
		case ParadeNobleType.King	    :	return InstantiateTroops("KingTroops");
		}

		// Any noble type not listed yields null.
		return null;
	}

	protected ParadeTroops InstantiateTroops(string prefabName){
		// For a knight this loads Prefabs/Parade/KnightTroops.
		var prefab = Resources.Load<GameObject>(string.Format("Prefabs/Parade/{0}", prefabName));
		var troops = SingletonBehaviour<FarmRoot>.Instance.Instantiate<ParadeTroops>(new Prefab(prefab));

		//適切な場所に出現させる
		troops.Position = FarmRoot.ParadeGuide.TroopsStartPos;

		return troops;
	}

	//タップされると呼ばれる処理
	protected void AttachTapTrigger(){
		var control = Troops.GetBossControl();
		if(control != null)
			control.extraTapTrigger = (isHome, tapped) => {
				if(EnableTap && onTap != null)
					onTap.Invoke(isHome, tapped);
			};
		EnableTap = true;
	}

	//パーティ参加時に設置する。
	public void Put(){
		// Put skips the walk in and goes straight to Wait at the first checkpoint.
		if(state != State.Default){
			Debug.LogWarning("Troops have already initialized.");
			return;
		}

		Troops.PutToFirstCheckPoint();
		AttachTapTrigger();
		state = State.Wait;

		var control = Troops.GetBossControl();
		if(control != null)
			control.ActivateTalk();
	}

	//部隊が入場する処理
	public virtual void Enter(System.Action onArrived){
		if(state != State.Default){
			Debug.LogWarning("Troops have already initialized.");
			return;
		}

		state = State.Enter;
		Troops.MoveToFirstCheckPoint(()=> {
			state = State.Wait;

			var control = Troops.GetBossControl();
			if(control != null)
				control.ActivateTalk();

			// A stored exit is replayed with the saved callbacks instead of attaching taps and
			// calling onArrived.
			if(exitCalled)
				Exit(onExitArrived, onExitPassed, cheering);
			else{
				AttachTapTrigger();
				onArrived();
			}
		});
    }

	//部隊が退場する処理
	public void Exit(System.Action onArrived, System.Action onPassed, bool cheering){
		if(state == State.Exit || state == State.Destroyed){
			Debug.LogWarning("Troops have already exit.");
			return;
		}

		exitCalled = true;
		onExitArrived = onArrived;
		onExitPassed = onPassed;
		this.cheering = cheering;

		// In Default or Enter the request is only stored; Enter's arrival step will carry it out.
		if(state != State.Wait){
			Debug.Log("Pending Troops exit.");
			return;
		}

		EnableTap = false;
		state = State.Exit;
		Troops.MoveToSecondCheckPoint(
			()=> onExitArrived(),
			()=> onExitPassed(),
			()=> {
				state = State.Destroyed;
				ClearTroops();
			},
			cheering
		);
	}

	//部隊を破棄する
	public void ClearTroops(){
		// The checks let this run again after the troop object is gone.
		if(Troops != null && Troops.gameObject != null)
			UnityEngine.Object.DestroyImmediate(Troops.gameObject);

		// Caches and assets are freed after the troop is destroyed, so its assets count as unused.
		AtlasManager.Instance.RemoveUnusedCache();
		Resources.UnloadUnusedAssets();
	}

	//プレゼント未読数バッジのUIを更新する
	private void UpdateFriendDeliveryBadge(int count){
		var bossControl = Troops.GetBossControl();
		if(bossControl == null) return;
		
		if(0 < count)
			bossControl.ActivateAttention();
		else
			bossControl.DeactivateAttention();
	}

	//吹き出しなどのアイコンを消す
	public void ClearIcon(){
		// Stopping the subscription first keeps a later count change from turning the badge back
		// on after it is hidden.
		disposables.Dispose();
		UpdateFriendDeliveryBadge(0);

		var bossControl = Troops.GetBossControl();
		if(bossControl != null){
			bossControl.DeactivateTalk();
		}
	}
}
