/*
 * Shows one tip, picked by the tips data's GetRandom, when the view starts.
 */
using UnityEngine;

public class LoadingTipsView : BaseUI {

    [SerializeField] private UILabel tipsLabel;
    [SerializeField] private TipsData tips;

    private void Start()
    {
        this.tipsLabel.text = this.tips.GetRandom();
    }

}
