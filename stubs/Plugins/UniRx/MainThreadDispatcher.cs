// Stand-in for UniRx's MainThreadDispatcher: the hidden MonoBehaviour whose frames drive UniRx's frame-based work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		static readonly object gate = new object();
		static List<Action> posted = new List<Action>();
		static readonly FrameLoop update = new FrameLoop();
		static readonly FrameLoop lateUpdate = new FrameLoop();
		static readonly FrameLoop endOfFrame = new FrameLoop();

		/// <summary>Makes the dispatcher's GameObject, kept across scene loads, unless it is there.</summary>
		public static void Initialize()
		{
			if (instance != null)
				return;
			var go = new GameObject("MainThreadDispatcher");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<MainThreadDispatcher>();
		}

		// The dispatcher is made on the first use from the game's thread; work that the pool posts before
		// that waits for it.
		static void InitializeOnMainThread()
		{
			if (instance == null && !Thread.CurrentThread.IsThreadPoolThread)
				Initialize();
		}

		// Runs the action in the next Update of the dispatcher; any thread may post.
		internal static void Post(Action action)
		{
			lock (gate)
				posted.Add(action);
			InitializeOnMainThread();
		}

		// Calls step on each pass of the given kind from the frame firstFrame on, until step returns false.
		internal static IDisposable OnFrame(FrameCountType type, int firstFrame, Func<bool> step)
		{
			InitializeOnMainThread();
			return (type == FrameCountType.EndOfFrame ? endOfFrame : update).Add(firstFrame, step);
		}

		internal static IDisposable OnLateUpdate(int firstFrame, Func<bool> step)
		{
			InitializeOnMainThread();
			return lateUpdate.Add(firstFrame, step);
		}

		internal static Coroutine StartUpdateMicroCoroutine(IEnumerator routine)
		{
			Initialize();
			return instance.StartCoroutine(routine);
		}

		internal static void StopRoutine(Coroutine routine)
		{
			if (instance != null && routine != null)
				instance.StopCoroutine(routine);
		}

		void Awake()
		{
			if (instance == null)
				instance = this;
			StartCoroutine(EndOfFrameLoop());
		}

		void Update()
		{
			List<Action> actions;
			lock (gate)
			{
				actions = posted;
				posted = new List<Action>();
			}
			foreach (var action in actions)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			update.Run();
		}

		void LateUpdate()
		{
			lateUpdate.Run();
		}

		IEnumerator EndOfFrameLoop()
		{
			while (true)
			{
				yield return new WaitForEndOfFrame();
				endOfFrame.Run();
			}
		}

		// The frame-based work ends with the dispatcher (the engine destroys it only when it starts anew).
		void OnDestroy()
		{
			if (instance != this)
				return;
			instance = null;
			lock (gate)
				posted.Clear();
			update.Clear();
			lateUpdate.Clear();
			endOfFrame.Clear();
		}
	}

	// The callbacks of one pass of the frame, in the order they were added.
	internal sealed class FrameLoop
	{
		sealed class Entry : IDisposable
		{
			public int FirstFrame;
			public Func<bool> Step;
			public bool Removed;

			public void Dispose()
			{
				Removed = true;
			}
		}

		readonly object gate = new object();
		List<Entry> entries = new List<Entry>();

		public IDisposable Add(int firstFrame, Func<bool> step)
		{
			var entry = new Entry { FirstFrame = firstFrame, Step = step };
			lock (gate)
				entries.Add(entry);
			return entry;
		}

		public void Clear()
		{
			lock (gate)
				entries.Clear();
		}

		public void Run()
		{
			Entry[] snapshot;
			lock (gate)
			{
				entries.RemoveAll(e => e.Removed);
				snapshot = entries.ToArray();
			}
			var frame = Time.frameCount;
			foreach (var entry in snapshot)
			{
				if (entry.Removed || frame < entry.FirstFrame)
					continue;
				try
				{
					if (!entry.Step())
						entry.Removed = true;
				}
				catch (Exception e)
				{
					entry.Removed = true;
					Debug.LogException(e);
				}
			}
		}
	}
}
