/*
 * Forwards a donation of the given costume, color and amount to CostumeDonationApi and returns its
 * promise.
 */
using Data;
using UniPromise;

public class CostumeDonationModel : BaseModel
{
    public static Promise<CostumeDonationModel> Donate(int mstCostumeId, int mstCostumeColorId, int amount)
    {
        return Api.CostumeDonationApi.Donate(mstCostumeId, mstCostumeColorId, amount);
    }
}
