// Stand-in for UnityEngine.SceneManagement.SceneManager: loads scenes through Engine.SceneBuilder.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene s_Active;
		static string s_Pending;
		static AsyncOperation s_PendingOperation;

		/// <summary>
		/// Before any scene is loaded this gives a default Scene whose name is null, but Unity
		/// always has an active scene.
		/// </summary>
		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		// Loads on the next frame, as Unity does.
		public static void LoadScene(string sceneName)
		{
			s_Pending = sceneName;
			s_PendingOperation = null;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			s_Pending = sceneName;
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		internal static void RunPending()
		{
			if (s_Pending == null)
				return;
			var op = s_PendingOperation;
			var name = s_Pending;
			s_Pending = null;
			s_PendingOperation = null;
			foreach (var go in Engine.SceneRoots().ToArray())
				if (!go.m_DontDestroyOnLoad)
					Engine.DestroyNow(go);
			s_Active = new Scene(name);
			Time.levelLoadTime = Time.time;
			Engine.BuildScene(name);
			if (op != null)
				op.Finish();
		}

		internal static void Reset()
		{
			s_Active = default(Scene);
			s_Pending = null;
			s_PendingOperation = null;
		}
	}
}
