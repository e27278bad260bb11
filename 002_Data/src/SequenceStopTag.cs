/// <summary>
/// Yielded from a sequence's flow to stop it there (SequenceBase.SequenceStop).
/// </summary>
public class SequenceStopTag
{
}
