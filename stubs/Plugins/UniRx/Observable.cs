// Stand-in for UniRx's Observable: creation of observables and the operators the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniRx
{
	public static partial class Observable
	{
		// ---- creation ----

		/// <summary>
		/// An observable that runs subscribe for each observer. After OnError or OnCompleted the observer
		/// hears nothing more, and what subscribe returned is disposed.
		/// </summary>
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Return<T>(T value)
		{
			return Create<T>(observer =>
			{
				observer.OnNext(value);
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<Unit> ReturnUnit()
		{
			return Return(Unit.Default);
		}

		/// <summary>Each call of the event's handler is a notification; the handler is added per subscription.</summary>
		public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
		{
			return Create<T>(observer =>
			{
				Action<T> handler = observer.OnNext;
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		// ---- filters and projections ----

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(observer => source.Subscribe(x =>
			{
				bool pass;
				try
				{
					pass = predicate(x);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return;
				}
				if (pass)
					observer.OnNext(x);
			}, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Create<TR>(observer => source.Subscribe(x =>
			{
				TR result;
				try
				{
					result = selector(x);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return;
				}
				observer.OnNext(result);
			}, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TResult> OfType<T, TResult>(this IObservable<T> source)
		{
			return Create<TResult>(observer => source.Subscribe(x =>
			{
				if (x is TResult)
					observer.OnNext((TResult)(object)x);
			}, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TResult> Cast<T, TResult>(this IObservable<T> source)
		{
			return source.Select(x => (TResult)(object)x);
		}

		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Create<T>(observer => source.Subscribe(observer));
		}

		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
		{
			return source.Select(_ => Unit.Default);
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Select(x =>
			{
				onNext(x);
				return x;
			});
		}

		/// <summary>Each value becomes an observable; all their notifications are merged until all completed.</summary>
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
		{
			return Merge(source.Select(selector));
		}

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
		{
			return source.SelectMany(_ => other);
		}

		// ---- taking and skipping ----

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			// UniRx's Take throws ArgumentOutOfRangeException for a negative count; in this stub a
			// negative count lets no value through, and the result completes only when the source
			// does.
			if (count == 0)
				return Create<T>(observer =>
				{
					observer.OnCompleted();
					return Disposable.Empty;
				});
			return Create<T>(observer =>
			{
				var left = count;
				return source.Subscribe(x =>
				{
					if (left <= 0)
						return;
					left--;
					observer.OnNext(x);
					if (left == 0)
						observer.OnCompleted();
				}, observer.OnError, observer.OnCompleted);
			});
		}

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(observer => source.Subscribe(x =>
			{
				bool go;
				try
				{
					go = predicate(x);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return;
				}
				if (go)
					observer.OnNext(x);
				else
					observer.OnCompleted();
			}, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			// UniRx's Skip throws ArgumentOutOfRangeException for a negative count; in this stub a
			// negative count skips nothing and passes every value on.
			return Create<T>(observer =>
			{
				var left = count;
				return source.Subscribe(x =>
				{
					if (left > 0)
						left--;
					else
						observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted);
			});
		}

		public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(observer =>
			{
				var skipping = true;
				return source.Subscribe(x =>
				{
					if (skipping)
					{
						try
						{
							skipping = predicate(x);
						}
						catch (Exception e)
						{
							observer.OnError(e);
							return;
						}
					}
					if (!skipping)
						observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted);
			});
		}

		/// <summary>The first value, then completion; an error if the source completes with none.</summary>
		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return FirstCore(source, false);
		}

		/// <summary>The first value, or the default when the source completes with none.</summary>
		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
		{
			return FirstCore(source, true);
		}

		static IObservable<T> FirstCore<T>(IObservable<T> source, bool orDefault)
		{
			return Create<T>(observer => source.Subscribe(x =>
			{
				observer.OnNext(x);
				observer.OnCompleted();
			}, observer.OnError, () =>
			{
				if (orDefault)
				{
					observer.OnNext(default(T));
					observer.OnCompleted();
				}
				else
					observer.OnError(new InvalidOperationException("sequence is empty"));
			}));
		}

		/// <summary>Lists of count values in a row; the rest as a shorter list when the source completes.</summary>
		public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count)
		{
			// UniRx's Buffer throws ArgumentOutOfRangeException for a count of zero or less; in
			// this stub such a count sends each value at once as a list of one, since a list of 1
			// is never shorter than 0.
			return Create<IList<T>>(observer =>
			{
				var list = new List<T>();
				return source.Subscribe(x =>
				{
					list.Add(x);
					if (list.Count < count)
						return;
					var full = list;
					list = new List<T>();
					observer.OnNext(full);
				}, observer.OnError, () =>
				{
					if (list.Count > 0)
						observer.OnNext(list);
					observer.OnCompleted();
				});
			});
		}

		// ---- combining ----

		public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
		{
			return Merge((IEnumerable<IObservable<T>>)sources);
		}

		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
		{
			return Merge(new[] { first }.Concat(seconds));
		}

		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Merge(sources.ToObservableSequence());
		}

		/// <summary>The notifications of every inner observable; completes once the outer and all inner did.</summary>
		public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources)
		{
			return Create<T>(observer =>
			{
				var gate = new object();
				var group = new CompositeDisposable();
				var active = 1;
				Action completeOne = () =>
				{
					bool done;
					lock (gate)
						done = --active == 0;
					if (done)
						observer.OnCompleted();
				};
				group.Add(sources.Subscribe(inner =>
				{
					lock (gate)
						active++;
					var subscription = new SerialDisposable();
					group.Add(subscription);
					subscription.Disposable = inner.Subscribe(x =>
					{
						lock (gate)
							observer.OnNext(x);
					}, e =>
					{
						lock (gate)
							observer.OnError(e);
					}, () =>
					{
						group.Remove(subscription);
						completeOne();
					});
				}, e =>
				{
					lock (gate)
						observer.OnError(e);
				}, completeOne));
				return group;
			});
		}

		// The items of a sequence as notifications, given when subscribed.
		static IObservable<T> ToObservableSequence<T>(this IEnumerable<T> items)
		{
			return Create<T>(observer =>
			{
				foreach (var item in items)
					observer.OnNext(item);
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		/// <summary>Pairs the n-th values of both sources; completes when one completed and has no values left.</summary>
		public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
		{
			return Zip(new[] { left.Select(x => (object)x), right.Select(x => (object)x) })
				.Select(list => selector((TLeft)list[0], (TRight)list[1]));
		}

		/// <summary>Lists the n-th values of all sources, in the order of the sources.</summary>
		public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Zip(sources.ToArray());
		}

		public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources)
		{
			return Create<IList<T>>(observer =>
			{
				var gate = new object();
				var queues = sources.Select(_ => new Queue<T>()).ToArray();
				var completed = new bool[sources.Length];
				var group = new CompositeDisposable();
				if (sources.Length == 0)
				{
					observer.OnCompleted();
					return group;
				}
				for (var i = 0; i < sources.Length; i++)
				{
					var index = i;
					group.Add(sources[i].Subscribe(x =>
					{
						lock (gate)
						{
							queues[index].Enqueue(x);
							if (queues.All(q => q.Count > 0))
							{
								observer.OnNext(queues.Select(q => q.Dequeue()).ToList());
								if (Enumerable.Range(0, queues.Length).Any(n => completed[n] && queues[n].Count == 0))
									observer.OnCompleted();
							}
						}
					}, e =>
					{
						lock (gate)
							observer.OnError(e);
					}, () =>
					{
						lock (gate)
						{
							completed[index] = true;
							if (queues[index].Count == 0)
								observer.OnCompleted();
						}
					}));
				}
				return group;
			});
		}

		/// <summary>Once both gave a value, the selector on the latest of each whenever either gives one.</summary>
		public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
		{
			return Create<TResult>(observer =>
			{
				var gate = new object();
				var leftValue = default(TLeft);
				var rightValue = default(TRight);
				bool hasLeft = false, hasRight = false, leftDone = false, rightDone = false;
				Action publish = () =>
				{
					if (!hasLeft || !hasRight)
						return;
					TResult result;
					try
					{
						result = selector(leftValue, rightValue);
					}
					catch (Exception e)
					{
						observer.OnError(e);
						return;
					}
					observer.OnNext(result);
				};
				var group = new CompositeDisposable();
				group.Add(left.Subscribe(x =>
				{
					lock (gate)
					{
						leftValue = x;
						hasLeft = true;
						publish();
					}
				}, e =>
				{
					lock (gate)
						observer.OnError(e);
				}, () =>
				{
					lock (gate)
					{
						leftDone = true;
						if (rightDone || !hasLeft)
							observer.OnCompleted();
					}
				}));
				group.Add(right.Subscribe(x =>
				{
					lock (gate)
					{
						rightValue = x;
						hasRight = true;
						publish();
					}
				}, e =>
				{
					lock (gate)
						observer.OnError(e);
				}, () =>
				{
					lock (gate)
					{
						rightDone = true;
						if (leftDone || !hasRight)
							observer.OnCompleted();
					}
				}));
				return group;
			});
		}
	}

	internal class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var sink = new Sink<T>(observer);
			sink.SetResource(subscribe(sink));
			return sink;
		}
	}

	// Passes notifications on until the first OnError or OnCompleted or until disposed; then disposes the
	// resource of the subscription.
	internal sealed class Sink<T> : IObserver<T>, IDisposable
	{
		readonly IObserver<T> observer;
		IDisposable resource;
		bool isStopped;
		bool isDisposed;

		public Sink(IObserver<T> observer)
		{
			this.observer = observer;
		}

		public void SetResource(IDisposable resource)
		{
			if (isDisposed)
			{
				if (resource != null)
					resource.Dispose();
			}
			else
				this.resource = resource;
		}

		public void OnNext(T value)
		{
			if (!isStopped && !isDisposed)
				observer.OnNext(value);
		}

		public void OnError(Exception error)
		{
			if (isStopped || isDisposed)
				return;
			isStopped = true;
			try
			{
				observer.OnError(error);
			}
			finally
			{
				Dispose();
			}
		}

		public void OnCompleted()
		{
			if (isStopped || isDisposed)
				return;
			isStopped = true;
			try
			{
				observer.OnCompleted();
			}
			finally
			{
				Dispose();
			}
		}

		public void Dispose()
		{
			if (isDisposed)
				return;
			isDisposed = true;
			var r = resource;
			resource = null;
			if (r != null)
				r.Dispose();
		}
	}

	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			onNext(value);
		}

		public void OnError(Exception error)
		{
			onError(error);
		}

		public void OnCompleted()
		{
			onCompleted();
		}
	}
}
