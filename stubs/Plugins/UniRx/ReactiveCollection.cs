// Stand-in for UniRx's ReactiveCollection<T>: a list that tells of items added and of being cleared.
using System;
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
	public class ReactiveCollection<T> : Collection<T>
	{
		[NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
		[NonSerialized] Subject<Unit> collectionReset;

		/// <summary>
		/// Only adds and clears give notifications here; UniRx's ReactiveCollection also tells of
		/// removals, replacements, moves and count changes.
		/// </summary>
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
	}
}
