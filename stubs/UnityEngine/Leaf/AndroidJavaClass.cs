// Stands in for UnityEngine.AndroidJavaClass: there is no Java here; logs calls and returns defaults.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
	}
}
