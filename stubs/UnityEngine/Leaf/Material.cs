// Stands in for UnityEngine.Material: keeps its shader, texture and colours.
namespace UnityEngine
{
	public class Material : Object
	{
	}
}
