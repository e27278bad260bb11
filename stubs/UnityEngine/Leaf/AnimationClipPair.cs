// Stands in for UnityEngine.AnimationClipPair: a controller's clip and the clip that overrides it.
namespace UnityEngine
{
	public class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}
}
