// Stands in for UnityEngine.RenderTexture: a size, nothing is rendered into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
	}
}
