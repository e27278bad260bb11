/// <summary>
/// Kind of a friendship or friend request, as the server keeps it and is sent as its number: a game
/// friend (tugutomo), a real friend, one made through a questionnaire, a relation, a bookmark, or an
/// acquaintance met by location matching.
/// </summary>
public enum FriendCategory
{
	game,
	real,
	anketo,
	relation,
	bookmark,
	acquaintance,
}
