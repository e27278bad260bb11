// Stands in for UnityEngine.Sprite: a rectangle of a texture with a pivot.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
