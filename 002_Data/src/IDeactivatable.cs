/// <summary>
/// Contract for objects that can be switched on and off and can report which state they are in.
/// </summary>
internal interface IDeactivatable
{
    bool IsActive { get; }

    void Active();
    void Deactive();
}
