// Stands in for Thread Ninja's Task (CielaSpike): runs a coroutine on a background thread, and on the main thread between Ninja.JumpToUnity and Ninja.JumpBack.
using System;
using System.Collections;
using System.Linq;
using System.Threading;

namespace CielaSpike
{
	public class Task : IEnumerator
	{
		// The markers live in the game's own part of Thread Ninja (class CielaSpike.Ninja).
		static readonly Lazy<object[]> markers = new Lazy<object[]>(() =>
		{
			var ninja = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType("CielaSpike.Ninja", false))
				.First(t => t != null);
			return new[] { ninja.GetField("JumpToUnity").GetValue(null), ninja.GetField("JumpBack").GetValue(null) };
		});

		readonly IEnumerator routine;
		volatile bool background = true;
		volatile bool running;
		volatile bool done;
		object current;
		volatile Exception error;

		public Task(IEnumerator routine)
		{
			this.routine = routine;
		}

		public object Current
		{
			get { return current; }
		}

		// Called by the engine's coroutine each frame, on the main thread.
		public bool MoveNext()
		{
			while (true)
			{
				if (error != null)
				{
					var e = error;
					error = null;
					throw e;
				}
				if (done)
				{
					return false;
				}
				if (background)
				{
					if (!running)
					{
						running = true;
						ThreadPool.QueueUserWorkItem(_ => RunInBackground());
					}
					current = null;
					return true;
				}
				if (!routine.MoveNext())
				{
					done = true;
					return false;
				}
				if (routine.Current == markers.Value[1])
				{
					background = true;
					continue;
				}
				if (routine.Current == markers.Value[0])
				{
					continue;
				}
				current = routine.Current;
				return true;
			}
		}

		void RunInBackground()
		{
			try
			{
				while (true)
				{
					if (!routine.MoveNext())
					{
						done = true;
						break;
					}
					if (routine.Current == markers.Value[0])
					{
						background = false;
						break;
					}
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			running = false;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
