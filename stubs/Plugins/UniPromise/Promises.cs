// Stand-in for UniPromise's Promises: joins promises into one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniPromise
{
	public static class Promises
	{
		public static Promise<T[]> AllDone<T>(params Promise<T>[] promises)
		{
			return AllDone((IEnumerable<Promise<T>>)promises);
		}

		/// <summary>
		/// Resolves with every value, in the order of the promises, once all resolved; rejects with the
		/// first failure and is disposed when one of them is. Disposing it disposes them all.
		/// </summary>
		public static Promise<T[]> AllDone<T>(IEnumerable<Promise<T>> promises)
		{
			var all = promises.ToArray();
			var result = new Deferred<T[]>();
			var values = new T[all.Length];
			var left = all.Length;
			result.Disposed(() =>
			{
				foreach (var p in all)
					p.Dispose();
			});
			for (var i = 0; i < all.Length; i++)
			{
				var index = i;
				all[i].Done(v =>
				{
					values[index] = v;
					if (--left == 0)
						result.Resolve(values);
				}).Fail(result.Reject).Disposed(result.Dispose);
			}
			if (all.Length == 0)
				result.Resolve(values);
			return result;
		}
	}
}

/// <summary>Promises.AllDone as an extension of a sequence of promises, seen without importing UniPromise.</summary>
public static class UniPromiseEnumerableExtensions
{
	public static UniPromise.Promise<T[]> AllDone<T>(this IEnumerable<UniPromise.Promise<T>> promises)
	{
		return UniPromise.Promises.AllDone(promises);
	}
}
