/*
 * Shows a balloon summary of remaining count, help count and time, each setter formatting its
 * value into a label and skipping it when that label is unassigned. UpdateView shows the help area
 * only when the stored help count is positive.
 */
using UnityEngine;

public class BalloonSummaryPanel : MonoBehaviour
{
    [SerializeField] GameObject helpCountArea;
    [SerializeField] UILabel remainLabel;
    [SerializeField] UILabel helpCountLabel;
    [SerializeField] UILabel timeLabel;

    int helpCount;

    public int Remain
    {
        set
        {
            if (remainLabel == null)
            {
                return;
            }
            remainLabel.text = Localization.Format("BalloonSummaryPanel.Remain.Text", value);
        }
    }

    public int HelpCount
    {
        set
        {
            if (helpCountLabel == null)
            {
                return;
            }
            // The count is stored only when the label exists, so UpdateView keeps the previous
            // count if helpCountLabel is unassigned.
            helpCount = value;
            helpCountLabel.text = Localization.Format("BalloonSummaryPanel.HelpCount.Text", value);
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
            // The value is formatted as hours, minutes and seconds text by GameTimeHelper.
            timeLabel.text = GameTimeHelper.GetHHMMSSTimeText(value);
        }
    }

    public void UpdateView()
    {
        if (helpCountArea != null)
        {
            // For example, a help count of 0 hides the area and 3 shows it.
            helpCountArea.SetActive(helpCount > 0);
        }
    }
}
