/*
 * Coroutine that starts itself on the given runner and runs until condition returns true or
 * timeout seconds of scaled game time pass, calling onTimeout in the latter case. Callers can wait
 * on the stored coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeoutWait : YieldInstruction, IEnumerator
{
	private Func<bool> condition;
	private float timeout;
	private float startTime;
	private Action onTimeout;
	public Coroutine coroutine;

	public TimeoutWait(MonoBehaviour runnner, Func<bool> condition, float timeout = 60.0f, Action onTimeout = null)
	{
		this.condition = condition;
		this.timeout = timeout;
		this.onTimeout = onTimeout;
		this.startTime = Time.time;
		coroutine = runnner.StartCoroutine(this as IEnumerator);
	}

	#region IEnumerator members.
	object IEnumerator.Current
	{
		get { return null; }
	}

	void IEnumerator.Reset()
	{
		startTime = Time.time;
	}

	bool IEnumerator.MoveNext()
	{
		// Time is checked before condition, so once the timeout passes onTimeout runs even if
		// condition has just become true.
		if ((timeout < (Time.time - startTime)))
		{
			if (onTimeout != null)
				onTimeout();

			return false;
		}
		else
		{
			return !condition();
		}
	}
	#endregion
}
