/*
 * Describes a lucky-bag sale with a time window and its bags, and builds a recommended male and
 * female outfit pair from one of them. SampleRecommendCoordinate picks a random bag that has
 * display costumes, picks a random costume from it, and gathers every costume sharing that
 * costume's pair keyword. It orders the pair by gender and passes it to RecommendCoordinate, which
 * turns each costume into a mannequin avatar.
 */
using System.Collections.Generic;

public class EvtLuckyBagSale
{
    public int id;
    public GameTime startAt;
    public GameTime endAt;
    public string bannerImagePath;
    public List<EvtLuckyBag> luckyBags;

    /// <summary>
    /// True from startAt to endAt, both ends included.
    /// </summary>
    public bool IsActive
    {
        get
        {
            var now = GameTime.Now;
            return startAt <= now && now <= endAt;
        }
    }

    public RecommendCoordinate SampleRecommendCoordinate()
    {
        // Works on a copy so that RemoveAll leaves the luckyBags field unchanged.
        var candidates = new List<EvtLuckyBag>(luckyBags);
        candidates.RemoveAll(b => b.displayCostumes.Count == 0);
        var luckyBag = candidates.Sample();
        var pairKeyword = luckyBag
            .displayCostumes
            .Sample()
            .pairKeyword;

        // The pair must hold at least two costumes. Only the first two are used, and the first
        // one's gender decides which of them is male.
        var pairCostumes = luckyBag
            .displayCostumes
            .FindAll(f => f.pairKeyword == pairKeyword);
        EvtLuckyBagDisplayCostume maleCostume;
        EvtLuckyBagDisplayCostume femaleCostume;
        if (pairCostumes[0].mstCostume.Gender == AvatarModel.Gender.Male)
        {
            maleCostume = pairCostumes[0];
            femaleCostume = pairCostumes[1];
        }
        else
        {
            maleCostume = pairCostumes[1];
            femaleCostume = pairCostumes[0];
        }
        return new RecommendCoordinate(
            maleCostume,
            femaleCostume,
            luckyBag.assetPath);
    }

    /// <summary>
    /// Mannequins are built from each costume's master costume and color, and the names come from
    /// the master costumes.
    /// </summary>
    public class RecommendCoordinate
    {
        public AvatarModel maleAvatar;
        public AvatarModel femaleAvatar;
        public string maleCoordinateName;
        public string femaleCoordinateName;
        public string iconAssetPath;

        public RecommendCoordinate(EvtLuckyBagDisplayCostume maleCostume, EvtLuckyBagDisplayCostume femaleCostume, string iconAssetPath)
        {
            maleAvatar = DummyAvatarModelFactory.Mannequin(
                    AvatarModel.Gender.Male,
                    maleCostume.mstCostume,
                    maleCostume.mstCostumeColor);
            femaleAvatar = DummyAvatarModelFactory.Mannequin(
                    AvatarModel.Gender.Female,
                    femaleCostume.mstCostume,
                    femaleCostume.mstCostumeColor);
            maleCoordinateName = maleCostume.mstCostume.Name;
            femaleCoordinateName = femaleCostume.mstCostume.Name;
            this.iconAssetPath = iconAssetPath;
        }
    }
}
