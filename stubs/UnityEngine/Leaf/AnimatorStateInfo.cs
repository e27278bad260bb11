// Stands in for UnityEngine.AnimatorStateInfo: the state an Animator is in and how far it has run.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly int m_FullPath;
		readonly int m_Name;
		readonly float m_NormalizedTime;
		readonly float m_Length;
		readonly float m_Speed;

		internal AnimatorStateInfo(int fullPath, int name, float normalizedTime, float length, float speed)
		{
			m_FullPath = fullPath;
			m_Name = name;
			m_NormalizedTime = normalizedTime;
			m_Length = length;
			m_Speed = speed;
		}

		public int fullPathHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_Name; } }
		// 1 at the end of the first pass.
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
		// No clip says it loops.
		public bool loop { get { return false; } }

		// A full path ("Base Layer.Idle") or a short name.
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPath || hash == m_Name;
		}
	}
}
