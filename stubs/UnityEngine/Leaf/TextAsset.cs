// Stands in for UnityEngine.TextAsset: the bytes of a data file that ships with the game.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }
	}
}
