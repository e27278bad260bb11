// Stand-in for UnityEngine.SceneManagement.Scene: the handle of a loaded scene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name)
		{
			m_Name = name;
		}

		// null for an object that is in no scene (a prefab).
		public string name
		{
			get { return m_Name; }
		}
	}
}
