/// <summary>
/// A WindowUI subclass that declares no members of its own.
/// </summary>
public class MarriageUrlConfirmWindow : WindowUI
{
}
