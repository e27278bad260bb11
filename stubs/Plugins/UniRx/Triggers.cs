// Stand-in for UniRx.Triggers: hidden components that turn a GameObject's Update and OnDestroy into observables.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
	/// <summary>Tells of the GameObject's destruction, and then disposes what was tied to it.</summary>
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool destroyed;
		bool awoken;
		bool watched;
		Subject<Unit> onDestroy;
		readonly List<IDisposable> disposables = new List<IDisposable>();

		internal static ObservableDestroyTrigger GetOrAdd(GameObject gameObject)
		{
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null)
				trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			return trigger;
		}

		internal void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed)
				disposable.Dispose();
			else
				disposables.Add(disposable);
			// The engine tells OnDestroy only to a component that woke: on a GameObject that is inactive, the trigger
			// looks at the end of each frame whether it has been destroyed meanwhile.
			if (!destroyed && !awoken && !watched && !gameObject.activeInHierarchy)
			{
				watched = true;
				MainThreadDispatcher.OnFrame(FrameCountType.EndOfFrame, Time.frameCount, () =>
				{
					if (awoken)
						return false;
					if (this != null)
						return true;
					OnDestroy();
					return false;
				});
			}
		}

		void Awake()
		{
			awoken = true;
		}

		void OnDestroy()
		{
			if (destroyed)
				return;
			destroyed = true;
			if (onDestroy != null)
			{
				onDestroy.OnNext(Unit.Default);
				onDestroy.OnCompleted();
			}
			foreach (var disposable in disposables.ToArray())
				disposable.Dispose();
			disposables.Clear();
		}

		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (destroyed || this == null)
				return Observable.Return(Unit.Default);
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}
	}

	/// <summary>A Unit in each Update of the GameObject; completes when it is destroyed.</summary>
	public class ObservableUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> update;

		void Update()
		{
			if (update != null)
				update.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			if (update != null)
				update.OnCompleted();
		}

		public IObservable<Unit> UpdateAsObservable()
		{
			return update ?? (update = new Subject<Unit>());
		}
	}

	public static class ObservableTriggerExtensions
	{
		public static IObservable<Unit> UpdateAsObservable(this Component component)
		{
			if (component == null)
				return Observable.Create<Unit>(observer =>
				{
					observer.OnCompleted();
					return Disposable.Empty;
				});
			var go = component.gameObject;
			var trigger = go.GetComponent<ObservableUpdateTrigger>();
			if (trigger == null)
				trigger = go.AddComponent<ObservableUpdateTrigger>();
			return trigger.UpdateAsObservable();
		}

		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null)
				return Observable.Return(Unit.Default);
			return ObservableDestroyTrigger.GetOrAdd(component.gameObject).OnDestroyAsObservable();
		}
	}
}
