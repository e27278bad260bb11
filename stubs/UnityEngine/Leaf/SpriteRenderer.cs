// Stands in for UnityEngine.SpriteRenderer: keeps its sprite, colour and flips, draws nothing.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds local = sprite.bounds;
				return WorldBounds(local.min, local.max);
			}
		}
	}
}
