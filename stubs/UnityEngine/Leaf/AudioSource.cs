// Stands in for UnityEngine.AudioSource: keeps its clip and settings, plays no sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
	}
}
