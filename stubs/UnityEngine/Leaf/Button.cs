// Stands in for UnityEngine.UI.Button: a uGUI button; nothing presses it here.
namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
	}
}
