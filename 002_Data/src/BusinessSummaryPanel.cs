/// <summary>
/// Shows the business status on the HUD as a help count, a remaining time formatted as hours,
/// minutes and seconds, and a state indicator, and handles the recall button. Each setter returns
/// early if its target is unassigned. When the business is completed, recall moves the camera to
/// follow the train, then returns to the normal drag camera and shows a message. Otherwise it opens
/// the station's business window.
/// </summary>
public class BusinessSummaryPanel : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UILabel helpCountLabel;

    [UnityEngine.SerializeField]
    private UILabel timeLabel;

    [UnityEngine.SerializeField]
    private BusinessSummaryState summaryState;

    public int HelpCount
    {
        set
        {
            if (helpCountLabel == null)
            {
                return;
            }

            helpCountLabel.text = Localization.Format("BusinessSummaryPanel.HelpCount.Text", value);
        }
    }

    public int Time
    {
        set
        {
            if (timeLabel == null)
            {
                return;
            }

            timeLabel.text = GameTimeHelper.GetHHMMSSTimeText(value);
        }
    }

    public void UpdateSummaryState(int remainSeconds)
    {
        if (summaryState == null)
        {
            return;
        }

        this.summaryState.SwitchStateByRemainTime(remainSeconds);
    }

    public void OnRecallButtonClicked()
    {
        var businessModel = BusinessManager.Instance.Business;
        var message = Localization.Get("BusinessSummaryPanel.ReturnTrain.NotComplete.Message");

        var isComplete = businessModel.state == BusinessModel.State.Completed;
        if (isComplete)
        {
            var ingameController = IngameController.Instance;
            // Input stays locked during the camera move and is unlocked only in the completion
            // callback, before the message window opens.
            ingameController.LockInput();

            SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(FarmRoot.FixedObjects.GetTrain().transform, () =>
            {
                SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);
                ingameController.UnlockInput();
                AvatarConfirmWindow.GenerateOKAsButler(message);
            });
        }
        else
        {
            var station = FarmRoot.FixedObjects.GetStation();
            station.OpenBusinessWindow();
        }
    }
}
