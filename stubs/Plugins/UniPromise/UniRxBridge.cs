// Stand-in for UniPromise.UniRxBridge: promises from observables, and the resolved Unit promise.
using System;
using UniRx;

namespace UniPromise.UniRxBridge
{
	public static class ObservablePromiseExtensions
	{
		/// <summary>
		/// Resolves with the first value; rejects on an error or a completion with no value. Disposing the
		/// promise ends the subscription.
		/// </summary>
		public static Promise<T> PromiseOnNext<T>(this IObservable<T> source)
		{
			var deferred = new Deferred<T>();
			var subscription = source.Subscribe(deferred.Resolve, deferred.Reject,
				() => deferred.Reject(new InvalidOperationException("sequence completed with no value")));
			deferred.Done(_ => subscription.Dispose()).Fail(_ => subscription.Dispose()).Disposed(subscription.Dispose);
			return deferred;
		}
	}

	public static class UnitPromise
	{
		public static Promise<Unit> Resolved
		{
			get { return new ResolvedPromise<Unit>(Unit.Default); }
		}
	}
}
