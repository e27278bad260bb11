/*
 * Fills one row of the odds list: the costume name goes into a male or female format string, and
 * the percentage text into its own format.
 */
using UnityEngine;

public class LuckyBagLineupPercentageListItem : MonoBehaviour
{
    [SerializeField] UILabel costumeNameLabel;
    [SerializeField] UILabel percentageLabel;

    Model.MstCostume mstCostume;

    public void Initialize(int mstCostumeId, string percentage)
    {
        mstCostume = Game.Mst.Costumes.FetchById(mstCostumeId);
        // Any gender other than Male, not only Female, takes the female format.
        if (mstCostume.Gender == AvatarModel.Gender.Male)
        {
            costumeNameLabel.text = Localization.Format("LuckyBagLineupPercentageWindow.Gender.Male",
                                                        this.mstCostume.Name);
        }
        else
        {
            costumeNameLabel.text = Localization.Format("LuckyBagLineupPercentageWindow.Gender.Female",
                                                        this.mstCostume.Name);
        }
        percentageLabel.text = Localization.Format("LuckyBagLineupPercentageWindow.Text", percentage);
    }
}
