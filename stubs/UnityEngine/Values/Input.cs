// Stands in for UnityEngine.Input: reports nothing unless the Player or a test sets it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }

		public static bool anyKeyDown { get { return keysDown.Count > 0; } }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Set by the Player or a test: the key counts as pressed down this frame until it is set back.
		public static void SetKeyDown(KeyCode key, bool down)
		{
			if (down) keysDown.Add(key);
			else keysDown.Remove(key);
		}
	}
}
