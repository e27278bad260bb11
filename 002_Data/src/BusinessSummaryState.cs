/// <summary>
/// Shows the state object that matches the remaining time. EvtBusiness.CheckStateByTime maps the
/// seconds to a state, and each of the five objects is active only when the state equals its value.
/// At most one is visible, and none if the state matches none of them.
/// </summary>
public class BusinessSummaryState : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject swiftObject;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject fineObject;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject normalObject;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject troubleObject;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject deathMarchObject;

    public void SwitchStateByRemainTime(int remainSeconds)
    {
        var businessState = EvtBusiness.CheckStateByTime(remainSeconds);

        this.swiftObject.SetActive(businessState == EvtBusiness.Setting.State.Swift);
        this.fineObject.SetActive(businessState == EvtBusiness.Setting.State.Fine);
        this.normalObject.SetActive(businessState == EvtBusiness.Setting.State.Normal);
        this.troubleObject.SetActive(businessState == EvtBusiness.Setting.State.Trouble);
        this.deathMarchObject.SetActive(businessState == EvtBusiness.Setting.State.DeathMarch);
    }
}
