// Stand-in for UniRx's IScheduler and Scheduler: MainThread runs work on the engine's frame loop, ThreadPool on the pool.
using System;
using System.Threading;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// UniRx's IScheduler also declares a Now property; this stub's interface has only the two
	/// Schedule overloads.
	/// </summary>
	public interface IScheduler
	{
		IDisposable Schedule(Action action);
		IDisposable Schedule(TimeSpan dueTime, Action action);
	}

	public static class Scheduler
	{
		public static readonly IScheduler MainThread = new MainThreadScheduler();
		public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();

		/// <summary>Work runs in the dispatcher's Update; a delay counts the engine's game time.</summary>
		sealed class MainThreadScheduler : IScheduler
		{
			public IDisposable Schedule(Action action)
			{
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.Post(() =>
				{
					if (!cancel.IsDisposed)
						action();
				});
				return cancel;
			}

			public IDisposable Schedule(TimeSpan dueTime, Action action)
			{
				var due = Time.time + (float)dueTime.TotalSeconds;
				return MainThreadDispatcher.OnFrame(FrameCountType.Update, Time.frameCount, () =>
				{
					if (due - Time.time > 1e-4f)
						return true;
					action();
					return false;
				});
			}
		}

		sealed class ThreadPoolScheduler : IScheduler
		{
			public IDisposable Schedule(Action action)
			{
				var cancel = new BooleanDisposable();
				System.Threading.ThreadPool.QueueUserWorkItem(_ =>
				{
					if (!cancel.IsDisposed)
						action();
				});
				return cancel;
			}

			public IDisposable Schedule(TimeSpan dueTime, Action action)
			{
				Timer timer = null;
				timer = new Timer(_ =>
				{
					timer.Dispose();
					action();
				}, null, dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime, Timeout.InfiniteTimeSpan);
				return Disposable.Create(() => timer.Dispose());
			}
		}
	}
}
