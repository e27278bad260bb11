/// <summary>
/// Where the user stands in the first tutorial, as the server keeps it. Ordered: a later step has a
/// greater value, and FINISHED is the greatest.
/// </summary>
public enum TutorialStates
{
	None,
	GachaEnd,
	AvatarCreateStart,
	InitializeStep1,
	SEED01,
	SEED02,
	BUY_SEED,
	DIRECT_BUY_SEED,
	COLLECT01,
	COLLECT02,
	COLLECT03,
	COLLECT04,
	FINISHED,
}
