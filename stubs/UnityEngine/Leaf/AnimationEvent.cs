// Stands in for UnityEngine.AnimationEvent: a clip's call of a method of its animator's object at a time of the clip.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName;

		// In seconds from the start of the clip.
		public float time;
	}
}
