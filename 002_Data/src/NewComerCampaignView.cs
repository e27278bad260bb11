/*
 * Shows the newcomer campaign's end time, formatted with a localized pattern, or an empty label
 * when the campaign does not apply. A button opens the campaign help page when a URL is set.
 */
using UnityEngine;

public class NewComerCampaignView : MonoBehaviour
{
    [SerializeField] private UILabel campaignTimeLabel;

    public NewComerCampaignView()
    {
    }

    public void Start()
    {
        if (Game.Evt.IsNewComer)
        {
            string format = Localization.Get("NewComerCampaignView.EndAt.Format");
            campaignTimeLabel.text = Game.Evt.newComer.endAt.ToString(format);
        }
        else
        {
            campaignTimeLabel.text = string.Empty;
        }
    }

    public void OnGoToHelpButton()
    {
        string url = string.Empty;
        if (Game.Evt.newComer != null)
        {
            url = Game.Evt.newComer.HelpUrl;
        }

        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
