/*
 * Disables the Animator once the departure state has played through, that is, when normalizedTime
 * reaches 1 or more.
 */
using UnityEngine;


/// <summary>
/// 交易船出発アニメーションが終わったかどうかをチェック
/// </summary>
public class TradeShipRootDeparture : StateMachineBehaviour
{
	/// <summary>
	/// アニメーションの状況更新メソッド
	/// </summary>
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime < 1) return;
		//交易船出発アニメーションが終わったらAnimatorを消す
		animator.enabled = false;
	}
}
