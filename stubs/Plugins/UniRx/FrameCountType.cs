// Stand-in for UniRx's FrameCountType: which pass of a frame a frame-based operator counts on.
namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		EndOfFrame,
	}
}
