/// <summary>
/// Carries one popularity polling result, as returned by FriendModel.Popularity.
/// </summary>
public class FriendPopularity
{
    public Data.PollingResult.Popularity popularity;
}
