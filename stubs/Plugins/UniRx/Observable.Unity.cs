// Stand-in for UniRx's frame-based sources and operators, coroutine bridges and ObserveEveryValueChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static partial class Observable
	{
		// ---- sources on the frame loop; each begins with the frame after the subscription ----

		/// <summary>0, 1, 2, … in each Update.</summary>
		public static IObservable<long> EveryUpdate()
		{
			return EveryFrame(FrameCountType.Update);
		}

		/// <summary>0, 1, 2, … in each LateUpdate.</summary>
		public static IObservable<long> EveryLateUpdate()
		{
			return Create<long>(observer =>
			{
				var count = 0L;
				return MainThreadDispatcher.OnLateUpdate(Time.frameCount + 1, () =>
				{
					observer.OnNext(count++);
					return true;
				});
			});
		}

		/// <summary>0, 1, 2, … in each Update of the dispatcher's GameObject.</summary>
		public static IObservable<long> EveryGameObjectUpdate()
		{
			return EveryFrame(FrameCountType.Update);
		}

		static IObservable<long> EveryFrame(FrameCountType type)
		{
			return Create<long>(observer =>
			{
				var count = 0L;
				return MainThreadDispatcher.OnFrame(type, Time.frameCount + 1, () =>
				{
					observer.OnNext(count++);
					return true;
				});
			});
		}

		/// <summary>One Unit in the next frame, then completion.</summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
		{
			return TimerFrame(1, frameCountType).AsUnitObservable();
		}

		/// <summary>0 once dueTimeFrameCount frames have passed, then completion.</summary>
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<long>(observer => MainThreadDispatcher.OnFrame(frameCountType, Time.frameCount + dueTimeFrameCount, () =>
			{
				observer.OnNext(0);
				observer.OnCompleted();
				return false;
			}));
		}

		/// <summary>0, 1, 2, … every periodFrameCount frames.</summary>
		public static IObservable<long> IntervalFrame(int periodFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<long>(observer =>
			{
				var count = 0L;
				var next = Time.frameCount + periodFrameCount;
				return MainThreadDispatcher.OnFrame(frameCountType, next, () =>
				{
					if (Time.frameCount < next)
						return true;
					next = Time.frameCount + periodFrameCount;
					observer.OnNext(count++);
					return true;
				});
			});
		}

		// ---- frame-based operators ----

		/// <summary>
		/// Each value and the completion come frameCount frames later, in that pass of the frame (0 with
		/// EndOfFrame: at the end of this frame); an error comes at once.
		/// </summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<T>(observer =>
			{
				var group = new CompositeDisposable();
				Action<Action> later = action => group.Add(MainThreadDispatcher.OnFrame(frameCountType, Time.frameCount + frameCount, () =>
				{
					action();
					return false;
				}));
				group.Add(source.Subscribe(x => later(() => observer.OnNext(x)), observer.OnError, () => later(observer.OnCompleted)));
				return group;
			});
		}

		/// <summary>The last value once frameCount frames passed with no newer one.</summary>
		public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<T>(observer =>
			{
				var timer = new SerialDisposable();
				var latest = default(T);
				var hasValue = false;
				var subscription = source.Subscribe(x =>
				{
					latest = x;
					hasValue = true;
					timer.Disposable = MainThreadDispatcher.OnFrame(frameCountType, Time.frameCount + frameCount, () =>
					{
						hasValue = false;
						observer.OnNext(x);
						return false;
					});
				}, e =>
				{
					timer.Dispose();
					observer.OnError(e);
				}, () =>
				{
					timer.Dispose();
					if (hasValue)
						observer.OnNext(latest);
					observer.OnCompleted();
				});
				return Disposable.Create(() =>
				{
					timer.Dispose();
					subscription.Dispose();
				});
			});
		}

		/// <summary>
		/// The selected value at once, then each time it differs from the last in a frame's pass; completes
		/// when the source is a Unity object that was destroyed.
		/// </summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update)
			where TSource : class
		{
			return Create<TProperty>(observer =>
			{
				var unityObject = source as UnityEngine.Object;
				var comparer = EqualityComparer<TProperty>.Default;
				var last = propertySelector(source);
				observer.OnNext(last);
				return MainThreadDispatcher.OnFrame(frameCountType, Time.frameCount + 1, () =>
				{
					if (!ReferenceEquals(unityObject, null) && unityObject == null)
					{
						observer.OnCompleted();
						return false;
					}
					var current = propertySelector(source);
					if (!comparer.Equals(current, last))
					{
						last = current;
						observer.OnNext(current);
					}
					return true;
				});
			});
		}

		// ---- coroutines ----

		/// <summary>Runs the coroutine on the dispatcher; a Unit when it ends, then completion. Disposing stops it.</summary>
		public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine)
		{
			return Create<Unit>(observer => RunCoroutine(token => coroutine(token), () =>
			{
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
			}, observer.OnError));
		}

		/// <summary>Runs the coroutine on the dispatcher; the coroutine itself tells the observer.</summary>
		public static IObservable<Unit> FromCoroutine(Func<IObserver<Unit>, IEnumerator> coroutine)
		{
			return FromCoroutine<Unit>(coroutine);
		}

		/// <summary>Runs the coroutine on the dispatcher; the coroutine itself tells the observer.</summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Create<T>(observer => RunCoroutine(_ => coroutine(observer), () => { }, observer.OnError));
		}

		/// <summary>For each value, runs the coroutine and then gives a Unit.</summary>
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, IEnumerator coroutine)
		{
			return source.SelectMany(_ => FromCoroutine((CancellationToken token) => coroutine));
		}

		static IDisposable RunCoroutine(Func<CancellationToken, IEnumerator> coroutine, Action onEnd, Action<Exception> onError)
		{
			var cancel = new BooleanDisposable();
			var routine = MainThreadDispatcher.StartUpdateMicroCoroutine(Steps(coroutine(new CancellationToken(cancel)), cancel, onEnd, onError));
			return Disposable.Create(() =>
			{
				cancel.Dispose();
				MainThreadDispatcher.StopRoutine(routine);
			});
		}

		// Steps through the coroutine while it is not cancelled, yielding what it yields.
		static IEnumerator Steps(IEnumerator routine, ICancelable cancel, Action onEnd, Action<Exception> onError)
		{
			while (!cancel.IsDisposed)
			{
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					onError(e);
					yield break;
				}
				if (!more)
				{
					onEnd();
					yield break;
				}
				yield return routine.Current;
			}
		}

		/// <summary>A coroutine step that waits until the observable completes (or errs: then it throws).</summary>
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source, new CancellationToken());
		}

		/// <summary>As ToYieldInstruction(); it also stops waiting, and unsubscribes, once the token is cancelled.</summary>
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, CancellationToken cancel)
		{
			return new ObservableYieldInstruction<T>(source, cancel);
		}
	}

	public class ObservableYieldInstruction<T> : IEnumerator<T>, IDisposable
	{
		readonly IDisposable subscription;
		readonly CancellationToken cancel;
		T current;
		bool done;
		Exception error;

		public ObservableYieldInstruction(IObservable<T> source, CancellationToken cancel)
		{
			this.cancel = cancel;
			subscription = source.Subscribe(x => current = x, e =>
			{
				error = e;
				done = true;
			}, () => done = true);
		}

		public T Current
		{
			get { return current; }
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			if (cancel.IsCancellationRequested)
			{
				subscription.Dispose();
				return false;
			}
			if (error != null)
			{
				var e = error;
				error = null;
				throw e;
			}
			return !done;
		}

		public void Reset()
		{
		}

		public void Dispose()
		{
			subscription.Dispose();
		}
	}
}
