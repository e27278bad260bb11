// Stand-in for UniRx's AddTo extensions: ties a disposable to a collection, or to a GameObject's life.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container)
			where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		/// <summary>Disposed when the component's GameObject is destroyed (at once if it already is).</summary>
		public static T AddTo<T>(this T disposable, Component gameObjectComponent)
			where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			return AddTo(disposable, gameObjectComponent.gameObject);
		}

		/// <summary>Disposed when the GameObject is destroyed (at once if it already is).</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject)
			where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			ObservableDestroyTrigger.GetOrAdd(gameObject).AddDisposableOnDestroy(disposable);
			return disposable;
		}
	}
}
