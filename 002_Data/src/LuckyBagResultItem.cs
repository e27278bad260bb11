/*
 * Fills one result row with the costume name, gender mark and a thumbnail of the won color; the
 * thumbnail is set whenever the asset manager's callback delivers it.
 */
using UnityEngine;
using Model;

public class LuckyBagResultItem : MonoBehaviour
{
    [SerializeField] UI2DSprite iconSprite;
    [SerializeField] UILabel nameLabel;
    [SerializeField] GameObject maleIcon;
    [SerializeField] GameObject femaleIcon;

    public void Initialize(LuckyBagResultModel item)
    {
        nameLabel.text = item.MstCostume.Name;
        maleIcon.SetActive(item.MstCostume.Gender == AvatarModel.Gender.Male);
        femaleIcon.SetActive(item.MstCostume.Gender == AvatarModel.Gender.Female);
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(item.MstCostume.ThumbnailPath(item.MstCostumeColor),
                              (sprite) => iconSprite.sprite2D = sprite);
    }
}
