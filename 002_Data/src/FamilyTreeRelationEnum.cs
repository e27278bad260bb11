/// <summary>
/// Relation of a family tree member: head, spouse or any other.
/// </summary>
public enum FamilyTreeRelationEnum
{
    Head,
    Spouse,
    Other
}
