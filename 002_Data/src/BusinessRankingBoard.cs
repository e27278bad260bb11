
/// <summary>
/// Ranking board for the business event: visible throughout the display period, and a tap during
/// the event opens the ranking window once, behind the business tutorials.
/// </summary>
public class BusinessRankingBoard : BusinessBase
{
    private BusinessRankingWindow window;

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
                this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessRankingWindow>("BusinessRankingWindow");
                this.window.Initialize();
            });
        }
    }
}//end BusinessRankingBoard
