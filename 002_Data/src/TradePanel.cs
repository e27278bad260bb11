/// <summary>
/// Disables the in-game camera while this panel is shown and re-enables it on Close, after the base
/// behavior in each case.
/// </summary>
public class TradePanel : BaseUI
{
    protected override void OnAppear()
    {
        base.OnAppear();
        SingletonBehaviour<IngameCamera>.Instance.Camera.enabled = false;
    }

    public override void Close(bool animation)
    {
        base.Close(animation);
        SingletonBehaviour<IngameCamera>.Instance.Camera.enabled = true;
    }
}
