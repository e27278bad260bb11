/*
 * Controls taps during the prologue animation. Next fires the animator's Tap trigger once and then
 * ignores taps until TapOnOK re-enables them. PrologueFinish raises OnFinish.
 */
using System;
using UnityEngine;

public class PrologueView : BaseUI
{
	public Action OnNext;

	public Action OnFinish;

	[SerializeField]
	private Animator prologueAnim;

	[SerializeField]
	private bool onTapFlg = true;

	public void Next()
	{
		if (!onTapFlg)
		{
			return;
		}
		prologueAnim.SetTrigger("Tap");
		onTapFlg = false;
	}

	public void TapOnOK()
	{
		onTapFlg = true;
	}

	public void PrologueFinish()
	{
		if (OnFinish != null)
		{
			OnFinish();
		}
	}
}
