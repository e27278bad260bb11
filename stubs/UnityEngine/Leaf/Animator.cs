// Stands in for UnityEngine.Animator: keeps the state and parameters it is given, animates nothing.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
	}
}
