/// <summary>
/// Serializable family tree data: a person's display fields, and a couple with a blood relative, an
/// optional spouse, an adoption flag and child couples.
/// </summary>
[System.Serializable]
public class FamilyRecordData
{
    public int avatarId;
    public bool isHead;
    public int headGeneration;
    public bool male;
    public string avatarName;
    public string playerName;
}

[System.Serializable]
public class CoupleData
{
    public FamilyRecordData bloodRelative;
    public FamilyRecordData spouse;
    public bool isAdopted;
    public CoupleData[] children;
}
