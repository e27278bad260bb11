/// <summary>
/// One facility slot: an optional avatar, a recipe, start and end times, and a completed flag.
/// </summary>
public struct LayoutSlot
{
	public long id;
	public int facilityId;
	public int? avatarId;
	public int slotNumber;
	public int mstItemRecipeId;
	public GameTime startAt;
	public GameTime endAt;
	public bool completed;
}
