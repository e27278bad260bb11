/*
 * Relays renderer visibility changes to assignable callbacks, and also reports invisible when the
 * component is disabled or destroyed.
 */
using System;
using UnityEngine;

public class RendererEventHandler : MonoBehaviour 
{


	public Action onVisible;
	public Action onInVisible;

	// レイヤーが切り替わり描画できない時にonInVisibleが呼ばれ仕様です。

	void OnBecameInvisible()
	{
		if (onInVisible != null) onInVisible ();
	}

	void OnBecameVisible()
	{
		if (onVisible != null) onVisible ();
	}

	/// <summary> 
	/// DISABLEになればINVISIBLEになるはずだが、呼んでくれないので手動で呼ぶ
	/// </summary>
	void OnDisable()
	{
		OnBecameInvisible();
	}

	void OnDestroy()
	{
		OnBecameInvisible ();
		// The callbacks are dropped after the final invisible call, so their holders are released.
		onVisible = null;
		onInVisible = null;
	}
}
