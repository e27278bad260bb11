// Stands in for UnityEngine.SpriteRenderer: keeps its sprite and colour, draws nothing.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
	}
}
