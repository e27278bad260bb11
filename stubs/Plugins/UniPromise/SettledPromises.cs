// Stand-in for UniPromise's ResolvedPromise<T>, RejectedPromise<T> and DisposedPromise<T>: promises settled when made.
using System;

namespace UniPromise
{
	public class ResolvedPromise<T> : Promise<T>
	{
		public ResolvedPromise(T value)
		{
			SetResolved(value);
		}
	}

	public class RejectedPromise<T> : Promise<T>
	{
		public RejectedPromise(Exception e)
		{
			SetRejected(e);
		}
	}

	public class DisposedPromise<T> : Promise<T>
	{
		public DisposedPromise()
		{
			Dispose();
		}
	}
}
