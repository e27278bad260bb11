// Stand-in for UnityEngine.SceneManagement.SceneManager: loads scenes through the registered scene builder.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static void RunPending()
		{
		}

		internal static void Reset()
		{
		}
	}
}
