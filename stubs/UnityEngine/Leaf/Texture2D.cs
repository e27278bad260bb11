// Stands in for UnityEngine.Texture2D: a size and pixels kept in memory.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
	}
}
