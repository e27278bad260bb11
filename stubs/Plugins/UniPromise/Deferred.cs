// Stand-in for UniPromise's Deferred<T>: the promise that its maker resolves or rejects.
using System;

namespace UniPromise
{
	public class Deferred<T> : Promise<T>
	{
		public void Resolve(T value)
		{
			SetResolved(value);
		}

		public void Reject(Exception e)
		{
			SetRejected(e);
		}
	}
}
