// Stands in for UnityEngine.AudioClip: a named clip with a length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
