// Stands in for UnityEngine.Sprite: a rectangle of a texture with a pivot and a scale of pixels to units.
namespace UnityEngine
{
	public class Sprite : Object
	{
		internal Sprite()
		{
			pixelsPerUnit = 100f;
		}

		public Texture2D texture { get; private set; }
		// The part of the texture, in pixels.
		public Rect rect { get; private set; }
		// The pivot in pixels from the rectangle's lower left corner.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// In the sprite's own units, around its pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		// pivot: 0 to 1 across the rectangle.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite {
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
				name = texture != null ? texture.name : "",
			};
		}
	}
}
