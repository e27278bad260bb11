// Stands in for UnityEngine.TextMesh: keeps its text and settings, draws nothing.
namespace UnityEngine
{
	public class TextMesh : Component
	{
	}
}
