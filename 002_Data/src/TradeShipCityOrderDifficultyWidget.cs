/*
 * Shows level icons for an order volume. Setting Volume maps Small, Medium and Large to 1, 2 and 3
 * and any other value to 0, then Apply turns icons on by index and repositions the grid.
 */
using UnityEngine;

public class TradeShipCityOrderDifficultyWidget : MonoBehaviour {
    [SerializeField] GameObject[] levelIcons;
    [SerializeField] UIGrid grid;
    MstCityOrderVolume cityOrderVolume;

    public MstCityOrderVolume Volume {
        get {
            return cityOrderVolume;
        }
        set {
            cityOrderVolume = value;
            switch(cityOrderVolume) {
                case MstCityOrderVolume.Small:
                    Apply(1);
                    break;
                case MstCityOrderVolume.Medium:
                    Apply(2);
                    break;
                case MstCityOrderVolume.Large:
                    Apply(3);
                    break;
                default:
                    Apply(0);
                    break;
            }
        }
    }

    private void Apply(int level) {
        for(int i = 0; i < levelIcons.Length; ++i) {
            // Icon i is active when i < level, e.g. level 2 shows indices 0 and 1, and level 0
            // hides all of them.
            levelIcons[i].SetActive(i <= level - 1);
        }
        grid.Reposition();
    }
}
