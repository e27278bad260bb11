// Stand-in for UniRx's Disposable and CompositeDisposable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = new AnonymousDisposable(null);

		/// <summary>Runs the action on the first Dispose only.</summary>
		public static IDisposable Create(Action dispose)
		{
			return new AnonymousDisposable(dispose);
		}

		class AnonymousDisposable : IDisposable
		{
			Action dispose;

			public AnonymousDisposable(Action dispose)
			{
				this.dispose = dispose;
			}

			public void Dispose()
			{
				var action = Interlocked.Exchange(ref dispose, null);
				if (action != null)
					action();
			}
		}
	}

	/// <summary>Disposes all that it holds at once; what is added after that is disposed at once.</summary>
	public class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly object gate = new object();
		List<IDisposable> disposables = new List<IDisposable>();
		bool isDisposed;

		public int Count
		{
			get { lock (gate) return disposables.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsDisposed
		{
			get { lock (gate) return isDisposed; }
		}

		public void Add(IDisposable item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			lock (gate)
			{
				if (!isDisposed)
				{
					disposables.Add(item);
					return;
				}
			}
			item.Dispose();
		}

		/// <summary>Takes the item out and disposes it.</summary>
		public bool Remove(IDisposable item)
		{
			bool removed;
			lock (gate)
				removed = disposables.Remove(item);
			if (removed)
				item.Dispose();
			return removed;
		}

		/// <summary>Disposes what it holds and stays usable.</summary>
		public void Clear()
		{
			IDisposable[] items;
			lock (gate)
			{
				items = disposables.ToArray();
				disposables.Clear();
			}
			foreach (var item in items)
				item.Dispose();
		}

		public void Dispose()
		{
			lock (gate)
			{
				if (isDisposed)
					return;
				isDisposed = true;
			}
			Clear();
		}

		public bool Contains(IDisposable item)
		{
			lock (gate)
				return disposables.Contains(item);
		}

		public void CopyTo(IDisposable[] array, int arrayIndex)
		{
			lock (gate)
				disposables.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IDisposable> GetEnumerator()
		{
			lock (gate)
				return ((IEnumerable<IDisposable>)disposables.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// Holds one disposable at a time; disposing the holder disposes the one held now and every later one.
	internal sealed class SerialDisposable : IDisposable
	{
		readonly object gate = new object();
		IDisposable current;
		bool isDisposed;

		public IDisposable Disposable
		{
			set
			{
				IDisposable old = null;
				bool dispose;
				lock (gate)
				{
					dispose = isDisposed;
					if (!dispose)
					{
						old = current;
						current = value;
					}
				}
				if (old != null)
					old.Dispose();
				if (dispose && value != null)
					value.Dispose();
			}
		}

		public void Dispose()
		{
			IDisposable old;
			lock (gate)
			{
				if (isDisposed)
					return;
				isDisposed = true;
				old = current;
				current = null;
			}
			if (old != null)
				old.Dispose();
		}
	}
}
