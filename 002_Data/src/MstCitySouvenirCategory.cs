/// <summary>
/// What a city souvenir is, as the master data gives it; the souvenir's product id is an item, a
/// facility, a decoration facility or a costume pattern (an item) accordingly.
/// </summary>
public enum MstCitySouvenirCategory
{
	Item,
	Facility,
	DecorationFacility,
	CostumePattern,
}
