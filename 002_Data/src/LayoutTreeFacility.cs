/// <summary>
/// レイアウトの木に関する施設
/// </summary>
public class LayoutTreeFacility
{
    public int facilityId;
    public bool activated;
    /// <summary>
    /// Cumulative count of collections.
    /// </summary>
    public int totalCollected; // 累計回収数
}

/// <summary>
/// レイアウトの動物施設
/// </summary>
public class LayoutAnimalFacility
{
    public int facilityId;
    public int capacity;
}
