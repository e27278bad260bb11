// Stands in for UnityEngine.AudioClip: a named clip with a length in seconds (0 for a placeholder: no sound data is here).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}
}
