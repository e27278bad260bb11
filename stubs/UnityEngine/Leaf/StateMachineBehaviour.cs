// Stands in for UnityEngine.StateMachineBehaviour: the callbacks of an animator state.
namespace UnityEngine
{
	public class StateMachineBehaviour : ScriptableObject
	{
	}
}
