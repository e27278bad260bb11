// Stand-in for the Unity player: loads a scene of the game and runs its frames, the log on the console.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
	static class Program
	{
		/// <summary>
		/// Usage: Player [scene] [frames] [data folder]. Defaults: Title; until the game quits; Engine.DataRoot.
		/// Frames run at the engine's frame rate, so that the game's waits last as long as on a device.
		/// </summary>
		static void Main(string[] args)
		{
			var scene = args.Length > 0 ? args[0] : "Title";
			var frames = args.Length > 1 ? int.Parse(args[1]) : int.MaxValue;
			if (args.Length > 2)
				Engine.DataRoot = args[2];

			SceneBuilder.Start(scene);
			var clock = Stopwatch.StartNew();
			for (var frame = 1; frame <= frames && !Engine.HasQuit; frame++)
			{
				Engine.Frame();
				var ahead = (int)(frame * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0)
					Thread.Sleep(ahead);
			}
		}
	}
}
