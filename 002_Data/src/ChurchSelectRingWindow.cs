/*
 * A ring selection window whose crystal-paid option closes the window first and then hands the
 * crystal apply callback to onExpensiveRing.
 */
using System;
using UnityEngine;

public class ChurchSelectRingWindow : SelectRingWindowBase
{
	protected override void UseExpensiveRing()
	{
		// The window closes before the crystal check, so the apply callback passed on does not
		// close it again.
		Close();
		SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, delegate(Action<int, Vector3> applyMethod)
		{
			if (onExpensiveRing != null)
			{
				Action<int, Vector3> applyMethod2 = delegate(int amount, Vector3 pos)
				{
					applyMethod(amount, pos);
				};
				onExpensiveRing(applyMethod2);
			}
		});
	}
}
