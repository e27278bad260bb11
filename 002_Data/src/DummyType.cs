/// <summary>
/// Lists types from None through staff, teacher and royal names; each of Knight through King, and
/// Prince2 as well, has a matching Follower member.
/// </summary>
public enum DummyType
{
	None,
	Butler,
	Maid,
	PhysicalTeacher,
	CharmTeacher,
	BrainTeacher,
	AlmightyTeacher,
	Knight,
	Minister,
	Princess,
	Prince,
	Queen,
	King,
	KnightFollower,
	MinisterFollower,
	PrincessFollower,
	PrinceFollower,
	QueenFollower,
	KingFollower,
	Prince2,
	Prince2Follower,
}
