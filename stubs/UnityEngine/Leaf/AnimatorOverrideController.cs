// Stands in for UnityEngine.AnimatorOverrideController: clip overrides over a controller.
namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
	}
}
