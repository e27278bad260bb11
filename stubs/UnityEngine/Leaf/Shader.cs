// Stands in for UnityEngine.Shader: a named shader.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
