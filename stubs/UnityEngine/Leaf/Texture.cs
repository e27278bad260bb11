// Stands in for UnityEngine.Texture: a texture's size.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }

		// The size of one texel in UV units.
		public Vector2 texelSize
		{
			get { return new Vector2(width != 0 ? 1f / width : 0f, height != 0 ? 1f / height : 0f); }
		}
	}
}
