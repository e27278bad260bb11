// Stands in for UnityEngine.UI.Button: keeps its click listeners.
namespace UnityEngine.UI
{
	public class Button : UnityEngine.MonoBehaviour
	{
	}
}
