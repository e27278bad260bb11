// Stands in for UnityEngine.AnimationClip: a named clip; its curves are not here.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
