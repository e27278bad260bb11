/// <summary>
/// Hooks that bracket a layout edit: one call when it starts and one when it ends.
/// </summary>
public interface ILayoutBehaviour
{
    void StartLayoutEdit();
    void EndLayoutEdit();
}
