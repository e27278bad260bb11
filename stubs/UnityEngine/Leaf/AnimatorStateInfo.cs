// Stands in for UnityEngine.AnimatorStateInfo: the state an Animator was put in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
	}
}
