// Stands in for UnityEngine.Mesh: a named mesh asset with no geometry here.
namespace UnityEngine
{
	public class Mesh : Object
	{
	}
}
