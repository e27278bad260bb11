// Stands in for UnityEngine.Texture: a size and sampling settings.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
