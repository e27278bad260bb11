// Stand-in for UniPromise's Promise<T>: a value to come, with callbacks for success, failure and disposal.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UniPromise
{
	/// <summary>
	/// A promise is pending until it is resolved, rejected or disposed; it settles once. A callback
	/// registered after it settled runs at once; the others run in the order they were added. Disposing a
	/// settled promise does nothing.
	/// </summary>
	public abstract class Promise<T> : IDisposable
	{
		enum Status { Pending, Resolved, Rejected, Disposed }

		Status status = Status.Pending;
		T value;
		Exception error;
		List<Action<T>> doneCallbacks = new List<Action<T>>();
		List<Action<Exception>> failCallbacks = new List<Action<Exception>>();
		List<Action> disposedCallbacks = new List<Action>();

		public bool IsDisposed
		{
			get { return status == Status.Disposed; }
		}

		public Promise<T> Done(Action<T> callback)
		{
			if (status == Status.Pending)
				doneCallbacks.Add(callback);
			else if (status == Status.Resolved)
				callback(value);
			return this;
		}

		public Promise<T> Fail(Action<Exception> callback)
		{
			if (status == Status.Pending)
				failCallbacks.Add(callback);
			else if (status == Status.Rejected)
				callback(error);
			return this;
		}

		public Promise<T> Disposed(Action callback)
		{
			if (status == Status.Pending)
				disposedCallbacks.Add(callback);
			else if (status == Status.Disposed)
				callback();
			return this;
		}

		/// <summary>A failure is thrown again from where the promise was rejected.</summary>
		public Promise<T> ThrowOnFail()
		{
			return Fail(e => { throw e; });
		}

		/// <summary>
		/// The promise of next's result once this one resolves. A failure or disposal of either passes
		/// on; disposing the result disposes this promise and the one that next returned.
		/// </summary>
		public Promise<U> Then<U>(Func<T, Promise<U>> next)
		{
			var result = new Deferred<U>();
			Promise<U> inner = null;
			result.Disposed(() =>
			{
				Dispose();
				if (inner != null)
					inner.Dispose();
			});
			Done(v =>
			{
				if (result.IsDisposed)
					return;
				try
				{
					inner = next(v);
				}
				catch (Exception e)
				{
					result.Reject(e);
					return;
				}
				inner.Done(result.Resolve).Fail(result.Reject).Disposed(result.Dispose);
			});
			Fail(result.Reject);
			Disposed(result.Dispose);
			return result;
		}

		/// <summary>The promise of selector's result on this promise's value.</summary>
		public Promise<U> Select<U>(Func<T, U> selector)
		{
			var result = new Deferred<U>();
			result.Disposed(Dispose);
			Done(v =>
			{
				U u;
				try
				{
					u = selector(v);
				}
				catch (Exception e)
				{
					result.Reject(e);
					return;
				}
				result.Resolve(u);
			});
			Fail(result.Reject);
			Disposed(result.Dispose);
			return result;
		}

		/// <summary>The promise is disposed when the component's GameObject is destroyed.</summary>
		public Promise<T> AddTo(Component component)
		{
			return DisposableExtensions.AddTo(this, component);
		}

		public void Dispose()
		{
			if (status != Status.Pending)
				return;
			status = Status.Disposed;
			var callbacks = disposedCallbacks;
			Clear();
			foreach (var callback in callbacks)
				callback();
		}

		protected void SetResolved(T v)
		{
			if (status != Status.Pending)
				return;
			status = Status.Resolved;
			value = v;
			var callbacks = doneCallbacks;
			Clear();
			foreach (var callback in callbacks)
				callback(v);
		}

		protected void SetRejected(Exception e)
		{
			if (status != Status.Pending)
				return;
			status = Status.Rejected;
			error = e;
			var callbacks = failCallbacks;
			Clear();
			foreach (var callback in callbacks)
				callback(e);
		}

		void Clear()
		{
			doneCallbacks = new List<Action<T>>();
			failCallbacks = new List<Action<Exception>>();
			disposedCallbacks = new List<Action>();
		}
	}
}
