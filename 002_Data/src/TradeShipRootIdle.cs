/*
 * On entering the idle state, disables the Animator and then passes the same arguments to onEnter,
 * which code elsewhere can set. Nothing more runs while it is null.
 */
using System;
using UnityEngine;


/// <summary>
/// 交易船待機中のアニメーションを行うクラス
/// </summary>
public class TradeShipRootIdle : StateMachineBehaviour
{
    public Action<Animator, AnimatorStateInfo, int> onEnter;

	/// <summary>
	/// アニメーション開始のメソッド
	/// </summary>
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		//Animatorを無効にする
		animator.enabled = false;
        if(onEnter != null) {
            onEnter(animator, stateInfo, layerIndex);
        }
	}
}
