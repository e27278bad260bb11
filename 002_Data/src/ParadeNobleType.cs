/// <summary>
/// The nobles of a parade, in the order they come.
/// </summary>
public enum ParadeNobleType
{
	None,
	Knight,
	Minister,
	Princess,
	Prince,
	Prince2,
	Queen,
	King,
}
