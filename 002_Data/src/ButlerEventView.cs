/*
 * Fills in the name and date range of the current collaboration event, and opens its web page from
 * a help button. Initialize has to run first, because the help button reads the collaboration it
 * stores.
 */
using UnityEngine;

public class ButlerEventView : MonoBehaviour
{
    private const int TextLineMax = 10;

    [SerializeField] private UILabel eventNameLabel;
    [SerializeField] private UILabel eventPeriodLabel;
    [SerializeField] private UITable table;

    private EvtCollaboration collaboration;

    public void Initialize()
    {
        if (Game.Evt.IsCollaboration)
        {
            collaboration = EvtCollaboration.Current;

            // Titles of up to 10 characters get the label resized to fit them; longer titles keep
            // the overflow mode set on the prefab.
            if (collaboration.title.Length <= TextLineMax)
            {
                eventNameLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            }

            eventNameLabel.text = collaboration.title;
            // Start and end dates are formatted as month/day without leading zeros.
            eventPeriodLabel.text = string.Format(Localization.Get("ButlerMenuWindow.ButlerEventView.EventPeriod"), collaboration.startAt.ToString("M/d"), collaboration.endAt.ToString("M/d"));
            table.Reposition();
        }
    }

    public void OnGoToHelpButton()
    {
        string url = string.Empty;

        // url stays empty, and OpenURL is skipped, when no collaboration is active or Initialize
        // has not stored one.
        if (Game.Evt.IsCollaboration && collaboration != null)
        {
            url = collaboration.webUrl;
        }

        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
