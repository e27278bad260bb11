/*
 * Promise helpers for the game's UI and server calls: holding a UI lock while a promise is
 * pending, reacting to server conflicts, and dropping a result value.
 */
using UnityEngine;
using System;

using UniPromise;
using UniRx;

public static class UniPromiseGameExtension 
{
	/// <summary>
	/// Locks at once and unlocks on success, failure or disposal.
	/// </summary>
	public static Promise<T> WithLock<T>(this Promise<T> promise, UIManager.LockType type = UIManager.LockType.Transparent)
	{
		SingletonBehaviour<UIManager>.Instance.Lock(type);
		return promise
			.Done(      _ =>         SingletonBehaviour<UIManager>.Instance.Unlock())
			.Fail(      e =>         SingletonBehaviour<UIManager>.Instance.Unlock())
			.Disposed(()	=>		SingletonBehaviour<UIManager>.Instance.Unlock());
	}

	public static Promise<T> Conflict<T>(this Promise<T> promise, Action<string> callback)
	{
		return promise.Fail(e =>
			{
				if(e is ServerConflict) callback(e.Message);
			});
	}

	public static Promise<Unit> AsUnit<T>(this Promise<T> promise)
	{
		return promise.Select(t => Unit.Default);
	}


}
