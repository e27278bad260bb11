// Stand-in for UniRx's CancellationToken: tells a coroutine started by FromCoroutine that it was cancelled.
using System;

namespace UniRx
{
	public struct CancellationToken
	{
		readonly ICancelable source;

		public CancellationToken(ICancelable source)
		{
			this.source = source;
		}

		public bool IsCancellationRequested
		{
			get { return source != null && source.IsDisposed; }
		}
	}

	public interface ICancelable : IDisposable
	{
		bool IsDisposed { get; }
	}

	// Set once when disposed; the source of a CancellationToken.
	internal sealed class BooleanDisposable : ICancelable
	{
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
