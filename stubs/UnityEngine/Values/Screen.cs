// Stands in for UnityEngine.Screen: a screen of the size the Player or a test sets.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
	}
}
