// Stands in for UnityEngine.UI.Text: keeps its text, draws nothing.
namespace UnityEngine.UI
{
	public class Text : UnityEngine.MonoBehaviour
	{
	}
}
