
/// <summary>
/// Collaborator board for the business event: visible whenever the event is in its display period,
/// and a tap during the event opens the collaborator window once, behind the business tutorials.
/// </summary>
public class BusinessCollaboratorBoard : BusinessBase
{
    private BusinessCollaboratorWindow window;

    // 開始前から表示してほしい
    public override void Start()
    {
        base.Start();
        base.gameObject.SetActive(EvtBusiness.Exist && EvtBusiness.Current.IsDisplay);
    }

    protected override void ShowWindow()
    {
        if (this.window == null)
        {
            this.InsertTutorial(() =>
            {
                this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessCollaboratorWindow>("BusinessCollaboratorWindow");
                this.window.Initialize();
            });
        }
    }
}//end BusinessCollaboratorBoard
