// Stand-in for UnityEngine.Coroutine and the yield instructions the engine itself resumes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		// What the routine waits on: null (next frame), WaitForSeconds, WaitForEndOfFrame, a Coroutine, an AsyncOperation.
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_LastStepFrame;
		// The routine that yielded this one as a nested IEnumerator; stopping it stops this one too.
		internal Coroutine m_Parent;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> m_Predicate;

		public WaitUntil(System.Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	/// <summary>
	/// Only isDone and progress exist here; Unity's AsyncOperation also offers
	/// allowSceneActivation, priority and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		/// <summary>
		/// Progress jumps from 0 to 1 here, while Unity also reports values in between.
		/// </summary>
		public float progress
		{
			get { return m_IsDone ? 1f : 0f; }
		}

		internal void Finish()
		{
			m_IsDone = true;
		}
	}

	// Runs the coroutines of all MonoBehaviours on the frame loop.
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static void Reset()
		{
			s_Running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner == null || !owner.gameObject.activeInHierarchy)
			{
				Engine.LogError("Coroutine couldn't be started because the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Running.Add(co);
			Step(co);
			return co;
		}

		// Advances the routine until it yields something to wait on.
		static void Step(Coroutine co)
		{
			if (co.m_Done)
				return;
			if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy)
			{
				Finish(co);
				return;
			}
			co.m_LastStepFrame = Time.frameCount;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Engine.LogException(e);
				more = false;
			}
			if (!more || co.m_Done)
			{
				Finish(co);
				// A routine that waits on this one goes on at once, as in Unity.
				foreach (var waiter in s_Running.ToArray())
					if (waiter.m_Wait == co && !waiter.m_Done)
						Step(waiter);
				return;
			}
			var current = co.m_Routine.Current;
			var seconds = current as WaitForSeconds;
			if (seconds != null)
				co.m_ResumeTime = Time.time + seconds.m_Seconds;
			var nested = current as IEnumerator;
			if (nested != null)
			{
				var child = Start(co.m_Owner, nested, null);
				if (child != null)
					child.m_Parent = co;
				current = child;
			}
			co.m_Wait = current;
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Running.Remove(co);
			foreach (var child in s_Running.ToArray())
				if (child.m_Parent == co)
					Finish(child);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var wait = co.m_Wait;
			if (wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (wait is WaitForSeconds)
				return Time.time >= co.m_ResumeTime;
			var inner = wait as Coroutine;
			if (inner != null)
				return inner.m_Done;
			var op = wait as AsyncOperation;
			if (op != null)
				return op.isDone;
			return true;
		}

		// Resumes every routine whose wait is over; endOfFrame selects the WaitForEndOfFrame pass.
		internal static void Resume(bool endOfFrame)
		{
			foreach (var co in s_Running.ToArray())
			{
				if (co.m_Done)
					continue;
				if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy)
				{
					Finish(co);
					continue;
				}
				if (!endOfFrame && co.m_LastStepFrame == Time.frameCount)
					continue;
				if (Ready(co, endOfFrame))
					Step(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in s_Running.ToArray())
				if (co.m_Owner == owner && co.m_Routine == routine)
					Finish(co);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.m_Owner == owner)
				Finish(routine);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (var co in s_Running.ToArray())
				if (co.m_Owner == owner && co.m_MethodName == methodName)
					Finish(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var co in s_Running.ToArray())
				if (ReferenceEquals(co.m_Owner, owner))
					Finish(co);
		}

		// Stops the routines of every MonoBehaviour on a GameObject that was deactivated or destroyed.
		internal static void StopAll(GameObject go)
		{
			foreach (var co in s_Running.ToArray())
				if (ReferenceEquals(co.m_Owner.m_GameObject, go))
					Finish(co);
		}
	}

	// Runs Invoke and InvokeRepeating calls on the frame loop.
	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Reset()
		{
			s_Entries.Clear();
		}

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
		}

		internal static void Run()
		{
			foreach (var e in s_Entries.ToArray())
			{
				if (!s_Entries.Contains(e))
					continue;
				if (!e.Owner)
				{
					s_Entries.Remove(e);
					continue;
				}
				if (UnityEngine.Time.time < e.Time)
					continue;
				if (e.Repeat > 0f)
					e.Time += e.Repeat;
				else
					s_Entries.Remove(e);
				if (e.Owner.gameObject.activeInHierarchy || e.Repeat <= 0f)
					Engine.CallByName(e.Owner, e.Method, null, false);
			}
		}
	}
}
