// Stand-in for NGUI's UIDrawCall: the batch a panel draws. Nothing is drawn here, so no draw call is ever made.
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		SoftClip,
	}

	public int finalRenderQueue;
}
