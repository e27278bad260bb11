// Stands in for UnityEngine.AndroidJavaObject: there is no Java here; logs calls and returns defaults.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}
}
