/// <summary>
/// Holds the id of an OprRoulette entry, set by the constructor.
/// </summary>
public class UserRoulette
{
    public int oprRouletteId; // OprRouletteのID

    public UserRoulette(int id)
    {
        oprRouletteId = id;
    }
}
