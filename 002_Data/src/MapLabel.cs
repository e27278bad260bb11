/*
 * Text label placed at a city icon's Position plus its LabelOffset, keeping a reference to that
 * icon.
 */
using UnityEngine;

public class MapLabel : WorldMapObject
{
    [SerializeField] private UILabel label;

    public MapCityIcon CityIcon { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(MapCityIcon icon, string text)
    {
        label.text = text;
        this.Position = icon.Position + icon.LabelOffset;
        this.CityIcon = icon;
    }
}
