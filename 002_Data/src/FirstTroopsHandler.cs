/*
 * Runs the first noble's troop: it builds the troop without a shield and without the base
 * constructor's emotion and badge subscriptions, and on entry sends the knight boss on alone to
 * the stage.
 */
using UnityEngine;

public class FirstTroopsHandler : ParadeTroopsHandler {

	protected FirstTroopsHandler() {}

	public FirstTroopsHandler(ParadeNobleModel noble, System.Action<bool, ParadeAvatarControl> onTap){
		this.noble = noble;
		this.onTap = onTap;

		//部隊の生成と初期化
		Troops = InstantiateTroops(noble.NobleType);
		Troops.Initialize(false);
	}


	//部隊が入場する処理
	public override void Enter(System.Action onArrived){
		if(state != State.Default){
			Debug.LogWarning("Troops have already initialized.");
			return;
		}

		state = State.Enter;
		Troops.MoveToFirstCheckPoint(()=> {
			var knightControl = Troops.GetBossControl<ParadeKnightControl>();
			// The boss is taken out of the troop first so it can walk to the stage alone while the
			// rest stay at the checkpoint.
			Troops.DetachBoss();
			knightControl.MoveToStage(()=>{
				state = State.Wait;
				onArrived();
			});
		});
	}
}
