// Stands in for UnityEngine.ParticleSystem: keeps whether it plays, shows nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
	}
}
