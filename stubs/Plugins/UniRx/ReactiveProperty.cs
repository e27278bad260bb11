// Stand-in for UniRx's ReactiveProperty<T>, IReadOnlyReactiveProperty<T> and ToReadOnlyReactiveProperty.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	/// <summary>A value that tells its observers of each change, and a new observer of the value it has.</summary>
	[Serializable]
	public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
	{
		T value;
		readonly Subject<T> changes = new Subject<T>();

		public ReactiveProperty()
			: this(default(T))
		{
		}

		public ReactiveProperty(T initialValue)
		{
			value = initialValue;
		}

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
					return;
				SetValueAndForceNotify(value);
			}
		}

		/// <summary>False while the value is null (a selection that was cleared).</summary>
		public bool HasValue
		{
			get { return value != null; }
		}

		public void SetValueAndForceNotify(T value)
		{
			this.value = value;
			changes.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = changes.Subscribe(observer);
			observer.OnNext(value);
			return subscription;
		}

		public void Dispose()
		{
			changes.OnCompleted();
			changes.Dispose();
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	/// <summary>The latest value of a source; a new observer gets it at once once there is one.</summary>
	public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
	{
		T value;
		bool hasValue;
		readonly Subject<T> changes = new Subject<T>();
		readonly IDisposable source;

		public ReadOnlyReactiveProperty(IObservable<T> source)
		{
			this.source = source.Subscribe(v =>
			{
				if (hasValue && EqualityComparer<T>.Default.Equals(value, v))
					return;
				value = v;
				hasValue = true;
				changes.OnNext(v);
			}, changes.OnError, changes.OnCompleted);
		}

		public T Value
		{
			get { return value; }
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = changes.Subscribe(observer);
			if (hasValue)
				observer.OnNext(value);
			return subscription;
		}

		public void Dispose()
		{
			source.Dispose();
			changes.Dispose();
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	public static class ReactivePropertyExtensions
	{
		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
		{
			return new ReadOnlyReactiveProperty<T>(source);
		}
	}
}
