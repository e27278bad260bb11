/// <summary>
/// Order fever window with its multiplier, active from startAt to endAt inclusive.
/// </summary>
[System.Serializable]
public class EvtOrderFever
{
    public GameTime startAt;
    public GameTime endAt;
    public float multiplier;

    public bool IsFever
    {
        get
        {
            var now = GameTime.Now;
            return startAt <= now && now <= endAt;
        }
    }
}
