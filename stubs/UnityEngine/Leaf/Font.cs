// Stands in for UnityEngine.Font: a named font with its material.
namespace UnityEngine
{
	public class Font : Object
	{
		public Material material { get; set; }
	}
}
