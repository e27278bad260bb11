/// <summary>
/// Adds nothing to SelectRingWindowBase, so it uses the base ring-selection behaviour unchanged.
/// </summary>
public class ButlerBringFriendSelectRingWindow : SelectRingWindowBase
{
}
