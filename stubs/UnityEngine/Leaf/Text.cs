// Stands in for UnityEngine.UI.Text: keeps its text, draws nothing.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
