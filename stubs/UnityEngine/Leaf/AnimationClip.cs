// Stands in for UnityEngine.AnimationClip: a named clip with its events; its curves are not here.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}
}
