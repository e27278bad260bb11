/*
 * Shows an avatar's costume rarity and its talking, voyaging, hunting and fishing levels as label
 * text. The Avatar property is write-only, and each assignment rewrites all five labels from the
 * given model.
 */
using UnityEngine;

public class TradeShipAvatarStatusWidget : MonoBehaviour
{
    [SerializeField] private UILabel dressCodeLabel;
    [SerializeField] private UILabel talkingSkillLabel;
    [SerializeField] private UILabel voyagingSkillLabel;
    [SerializeField] private UILabel huntingSkillLabel;
    [SerializeField] private UILabel fishingSkillLabel;

    public AvatarModel Avatar {
        set {
            dressCodeLabel.text = value.costume.Mst.Rarity.ToString();
            talkingSkillLabel.text = value.skill.TalkingLevel.ToString();
            voyagingSkillLabel.text = value.skill.VoyagingLevel.ToString();
            huntingSkillLabel.text = value.skill.HuntingLevel.ToString();
            fishingSkillLabel.text = value.skill.FishingLevel.ToString();
        }
    }
}
