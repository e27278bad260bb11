// Stand-in for UniRx's time-based operators (Timer, Interval, Delay, Timeout, ObserveOnMainThread); by default on Scheduler.MainThread.
using System;

namespace UniRx
{
	public static partial class Observable
	{
		/// <summary>0 after dueTime, then completion.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Create<long>(observer => Scheduler.MainThread.Schedule(dueTime, () =>
			{
				observer.OnNext(0);
				observer.OnCompleted();
			}));
		}

		/// <summary>0 after dueTime, then 1, 2, … every period.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
		{
			return Create<long>(observer =>
			{
				var count = 0L;
				var next = new SerialDisposable();
				Action tick = null;
				tick = () =>
				{
					observer.OnNext(count++);
					next.Disposable = Scheduler.MainThread.Schedule(period, tick);
				};
				next.Disposable = Scheduler.MainThread.Schedule(dueTime, tick);
				return next;
			});
		}

		public static IObservable<long> Interval(TimeSpan period)
		{
			return Timer(period, period);
		}

		/// <summary>Each value and the completion come dueTime later; an error comes at once.</summary>
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(observer =>
			{
				var group = new CompositeDisposable();
				group.Add(source.Subscribe(
					x => group.Add(Scheduler.MainThread.Schedule(dueTime, () => observer.OnNext(x))),
					observer.OnError,
					() => group.Add(Scheduler.MainThread.Schedule(dueTime, observer.OnCompleted))));
				return group;
			});
		}

		/// <summary>An error (TimeoutException) when dueTime passes with no notification since the last one.</summary>
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(observer =>
			{
				var timer = new SerialDisposable();
				var id = 0;
				Action arm = () =>
				{
					var mine = ++id;
					timer.Disposable = Scheduler.MainThread.Schedule(dueTime, () =>
					{
						if (mine == id)
							observer.OnError(new TimeoutException());
					});
				};
				arm();
				var subscription = source.Subscribe(x =>
				{
					arm();
					observer.OnNext(x);
				}, e =>
				{
					timer.Dispose();
					observer.OnError(e);
				}, () =>
				{
					timer.Dispose();
					observer.OnCompleted();
				});
				return Disposable.Create(() =>
				{
					timer.Dispose();
					subscription.Dispose();
				});
			});
		}

		/// <summary>Every notification is handed to the dispatcher's next Update, in order.</summary>
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
		{
			return Create<T>(observer =>
			{
				var group = new CompositeDisposable();
				group.Add(source.Subscribe(
					x => group.Add(Scheduler.MainThread.Schedule(() => observer.OnNext(x))),
					e => group.Add(Scheduler.MainThread.Schedule(() => observer.OnError(e))),
					() => group.Add(Scheduler.MainThread.Schedule(observer.OnCompleted))));
				return group;
			});
		}
	}
}
