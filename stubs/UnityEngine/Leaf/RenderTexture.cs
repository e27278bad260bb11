// Stands in for UnityEngine.RenderTexture: a size that nothing is rendered into.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		internal RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }

		// The texture ReadPixels reads from.
		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null) DestroyImmediate(temp);
		}
	}
}
