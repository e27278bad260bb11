/*
 * The base ring selection window. It stores the crystal price, routes the plain ring and expensive
 * ring buttons to overridable Use* methods, and exposes onRing and onExpensiveRing for the caller.
 */
using System;
using UnityEngine;

public class SelectRingWindowBase : WindowUI
{
	[SerializeField]
	protected UILabel crystalLabel;

	protected int needCrystal;

	public Action onRing;

	public Action<Action<int, Vector3>> onExpensiveRing;

	/// <summary>
	/// Subclasses call this to set needCrystal before the expensive path is used.
	/// </summary>
	public virtual void Initialize(int crystal)
	{
		needCrystal = crystal;
		crystalLabel.text = needCrystal.ToString();
	}

	public void OnRingButton()
	{
		UseRing();
	}

	public void OnExpensiveRingButton()
	{
		UseExpensiveRing();
	}

	protected virtual void UseRing()
	{
		if (onRing != null)
		{
			onRing();
		}
		// Closes even when onRing is not set.
		Close();
	}

	protected virtual void UseExpensiveRing()
	{
		// GameController checks and spends crystals and passes an apply callback. The window wraps
		// it so that applying the result also closes the window, and the wrapper is skipped if the
		// window has been destroyed or no one listens.
		SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, delegate(Action<int, Vector3> applyMethod)
		{
			if (!AlreadyDestroyed() && onExpensiveRing != null)
			{
				Action<int, Vector3> applyMethod2 = delegate(int amount, Vector3 pos)
				{
					applyMethod(amount, pos);
					Close();
				};
				onExpensiveRing(applyMethod2);
			}
		});
	}
}
