/*
 * Explains why a city product cannot be traded by showing the needed talking skill, friendship, or
 * both. All three views are hidden first, then at most one is shown. Nothing is shown when the
 * product passes both checks.
 */
using Model;
using UnityEngine;

public class TradeItemRequiredLevelView : MonoBehaviour
{
    [SerializeField] private GameObject friendShipView;
    [SerializeField] private UILabel requiredFriendShipLabel;

    [SerializeField] private GameObject talkingSkillView;
    [SerializeField] private UILabel requiredTalkingSkillLabel;

    [SerializeField] private GameObject bothView;
    [SerializeField] private UILabel requiredBothTalkingLabel;
    [SerializeField] private UILabel requiredBothFriendShipLabel;

    public void Initialize(MstCityProduct product, UserModel user, int cityLevel)
    {
        friendShipView.SetActive(false);
        talkingSkillView.SetActive(false);
        bothView.SetActive(false);

        // The case where both checks fail must be tested first; otherwise the talking-skill branch
        // would catch it and the friendship requirement would never appear. For example, failing
        // only the city-level check reaches the third branch and shows only RequireFriendship.
        if(!product.IsExchangable(cityLevel) && !product.IsExchangableTalk(user.TradeShip.TotalTalkingSkill))
        {
            SetBothView(product);
        }
        else if(!product.IsExchangableTalk(user.TradeShip.TotalTalkingSkill))
        {
            SetTalkingSkillView(product);
        }
        else if(!product.IsExchangable(cityLevel))
        {
            SetFriendShipView(product);
        }
    }

    private void SetFriendShipView(MstCityProduct product)
    {
        friendShipView.SetActive(true);
        requiredFriendShipLabel.text = product.RequireFriendship.ToString();
    }
    
    private void SetTalkingSkillView(MstCityProduct product)
    {
        talkingSkillView.SetActive(true);
        requiredTalkingSkillLabel.text = product.RequireTalkingSkill.ToString();
    }

    private void SetBothView(MstCityProduct product)
    {
        bothView.SetActive(true);
        requiredBothTalkingLabel.text = product.RequireTalkingSkill.ToString();
        requiredBothFriendShipLabel.text = product.RequireFriendship.ToString();
    }
}
