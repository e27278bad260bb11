/// <summary>
/// Kind of a voyage diary entry: a general day or a battle.
/// </summary>
public enum VoyageDiaryCategory
{
	General,
	Battle,
}
