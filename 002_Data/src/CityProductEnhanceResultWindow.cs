/*
 * Shows the outcome of an enhancement run. The per-item success flags decide an appraisal, which
 * sets the avatar's message, animation and sound. A scroll view then shows one result element per
 * flag.
 */
using Model;
using UnityEngine;

public class CityProductEnhanceResultWindow : WindowUI {
    [SerializeField]
    private UIAvatarView avatarView;
    [SerializeField]
    private UILabel avaterMessageLabel;
    [SerializeField]
    private Prefab resultElementPrefab;
    [SerializeField]
    private UIGrid resultElementGrid;
    [SerializeField]
    private UIMultiColumnRollScrollView scrollView;
    [SerializeField]
    private int displayCount = 20;

    public void Initialize(MstEnhanceProduct material, TradeEnhanceResultModel result, AvatarModel avatar)
    {
        {
            TradeDecorator.CityEnhanceAppraisal apparaisal = TradeDecorator.CalcCityEnhanceAppraisal(result.SuccessResults);
            this.avaterMessageLabel.text = TradeDecorator.ApparaisalToText(apparaisal);
            var avatarAnimation = TradeDecorator.ApparaisalToAvatarAnimation(apparaisal);
            avatarView.Load(avatar);
            avatarView.AnimationRequest = avatarAnimation;
            var sound = TradeDecorator.AppraisalToSound(apparaisal);
            SingletonBehaviour<SoundManager>.Instance.PlaySound(sound, 0);
        }
        this.ApplyElements(material, result);
    }

    private void ApplyElements(MstEnhanceProduct material, TradeEnhanceResultModel result)
    {
        // The scroll view gets the flag count and displayCount, and for each index the callback
        // shows the product's result item marked with that index's success flag.
        scrollView.Initialize<CityProductEnhanceResultElement>(result.SuccessResults.Count, resultElementPrefab.gameObject, displayCount, (index, element) =>
        {
            var isSuccess = result.SuccessResults[index];
            element.Initialize(material.ResultMstItem, isSuccess);
        });
    }
}
