// Stands in for UnityEngine.RuntimeAnimatorController: a controller asset whose clips are kept.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// The controller data is not here: a placeholder controller has no clips.
		internal AnimationClip[] m_Clips = new AnimationClip[0];

		public AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }
	}
}
