/// <summary>
/// Creates the AdoptedChildSelectView on first access to View, installs it as root UI, and returns
/// that same instance on later accesses.
/// </summary>
public class AdoptedChildSelectWindow : WindowUI
{
    private AdoptedChildSelectView listView;
    public AdoptedChildSelectView View
    {
        get
        {
            if (this.listView == null)
            {
                this.listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AdoptedChildSelectView>("AdoptedChildSelectView");
                SetRootUI(this.listView);
            }
            return this.listView;
        }
    }
}
