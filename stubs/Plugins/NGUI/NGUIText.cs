// Stand-in for NGUI's NGUIText: only the text alignment the labels take.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
