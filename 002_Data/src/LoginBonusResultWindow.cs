/*
 * Shows the result popup for one login-bonus reward. The public Initialize fills the embedded
 * reward item, copies the name it resolved into the label, picks the ribbon from the bonus type,
 * and opens the halftone one sorting order below the window.
 */
using UnityEngine;

public class LoginBonusResultWindow : WindowUI
{
    [SerializeField]
    private LoginBonusRewardItem rewardItem;
    [SerializeField]
    private UILabel namelabel;
    [SerializeField]
    private UISprite ribbonSprite;

    private const string normalRibbon = "Ribbon1";
    private const string specialRibbon = "Ribbon3";

    public void Initialize(Model.LoginBonusRewardBase rwd, LoginBonusType bonusType)
    {
        // Must run first, because it sets the ItemName that the next line reads.
        rewardItem.Initialize(rwd);
        Initialize(rewardItem.ItemName, bonusType);

        halftone.MainPanel.sortingOrder = this.MainPanel.sortingOrder - 1;
        halftone.Open();
    }

    private void Initialize(string itemName, LoginBonusType bonusType)
    {
        namelabel.text = itemName;
        SetRibbonSprite(bonusType);
    }
    
    private void SetRibbonSprite(LoginBonusType bonusType)
    {
        // Every type other than NormalLoginBonus gets the special ribbon.
        if (bonusType == LoginBonusType.NormalLoginBonus)
        {
            ribbonSprite.spriteName = normalRibbon;
        }
        else
        {
            ribbonSprite.spriteName = specialRibbon;
        }
    }
}
