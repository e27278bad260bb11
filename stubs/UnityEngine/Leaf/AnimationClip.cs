// Stands in for UnityEngine.AnimationClip: a named clip with a length.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
