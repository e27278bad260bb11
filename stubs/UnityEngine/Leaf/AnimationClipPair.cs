// Stands in for UnityEngine.AnimationClipPair: a clip and the clip that overrides it.
namespace UnityEngine
{
	public class AnimationClipPair
	{
	}
}
