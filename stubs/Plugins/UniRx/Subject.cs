// Stand-in for UniRx's Subject<T>: hands each notification to the observers subscribed at that time.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
	{
		readonly object gate = new object();
		List<IObserver<T>> observers = new List<IObserver<T>>();
		bool isStopped;
		bool isDisposed;
		Exception error;

		public void OnNext(T value)
		{
			foreach (var observer in Snapshot(false))
				observer.OnNext(value);
		}

		public void OnError(Exception e)
		{
			lock (gate)
			{
				if (isStopped)
					return;
				error = e;
			}
			foreach (var observer in Snapshot(true))
				observer.OnError(e);
		}

		public void OnCompleted()
		{
			foreach (var observer in Snapshot(true))
				observer.OnCompleted();
		}

		IObserver<T>[] Snapshot(bool stop)
		{
			lock (gate)
			{
				if (isDisposed || isStopped)
					return new IObserver<T>[0];
				var snapshot = observers.ToArray();
				if (stop)
				{
					isStopped = true;
					observers.Clear();
				}
				return snapshot;
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			lock (gate)
			{
				// After Dispose, a subscriber here gets an empty subscription and notifications
				// are silently dropped; UniRx's Subject throws ObjectDisposedException instead.
				if (isDisposed)
					return Disposable.Empty;
				if (!isStopped)
				{
					observers.Add(observer);
					return Disposable.Create(() =>
					{
						lock (gate)
							observers.Remove(observer);
					});
				}
			}
			if (error != null)
				observer.OnError(error);
			else
				observer.OnCompleted();
			return Disposable.Empty;
		}

		public void Dispose()
		{
			lock (gate)
			{
				isDisposed = true;
				observers.Clear();
			}
		}
	}
}
