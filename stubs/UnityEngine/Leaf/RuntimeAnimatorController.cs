// Stands in for UnityEngine.RuntimeAnimatorController: a set of clips.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
