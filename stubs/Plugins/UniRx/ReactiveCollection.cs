// Stand-in for UniRx's ReactiveCollection<T>: a list that tells of items added and of being cleared.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
	public struct CollectionAddEvent<T>
	{
		public int Index { get; private set; }
		public T Value { get; private set; }

		public CollectionAddEvent(int index, T value)
			: this()
		{
			Index = index;
			Value = value;
		}
	}

	[Serializable]
	public class ReactiveCollection<T> : Collection<T>, IDisposable
	{
		[NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
		[NonSerialized] Subject<Unit> collectionReset;

		public ReactiveCollection()
		{
		}

		public ReactiveCollection(IEnumerable<T> collection)
		{
			foreach (var item in collection)
				Items.Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (collectionAdd != null)
				collectionAdd.OnNext(new CollectionAddEvent<T>(index, item));
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			if (collectionReset != null)
				collectionReset.OnNext(Unit.Default);
		}

		public IObservable<CollectionAddEvent<T>> ObserveAdd()
		{
			return collectionAdd ?? (collectionAdd = new Subject<CollectionAddEvent<T>>());
		}

		public IObservable<Unit> ObserveReset()
		{
			return collectionReset ?? (collectionReset = new Subject<Unit>());
		}

		public void Dispose()
		{
			if (collectionAdd != null)
				collectionAdd.OnCompleted();
			if (collectionReset != null)
				collectionReset.OnCompleted();
		}
	}
}
