/*
 * Loads a city's icon image into the SpriteIcon on the same object, which is fetched on first use
 * and then cached.
 */
using Model;
using UnityEngine;

[RequireComponent(typeof(SpriteIcon))]
public class TradeCityIcon : MonoBehaviour
{
    private SpriteIcon icon;

    private SpriteIcon Icon {
        get {
            if (icon == null) {
                icon = GetComponent<SpriteIcon>();
            }
            return icon;
        }
    }

    public MstCity MstCity {
        set { Icon.Load(value.CityIconPath); }
    }
}
