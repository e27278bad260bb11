// Stands in for UnityEngine.Font.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
