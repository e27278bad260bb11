/*
 * Shows one city on the world map. Initialize loads the city's sprite into both the main icon and
 * the selection overlay, gives the city to the mini icon, and clears the pin and the selection.
 * The property setters then switch selection, the destination pin and the tone. OnClicked passes
 * the icon itself to the OnClick handler.
 */
using UnityEngine;
using Model;
using System;

public class MapCityIcon : MapIcon
{
    [SerializeField] private Vector2 labelOffset;
    [SerializeField] private Transform root;
    [SerializeField] private SpriteIcon icon;
    [SerializeField] private Animator destinationPinAnimator;
    [SerializeField] private SpriteIcon selection;
    [SerializeField] private TradeCityIcon miniIcon;

    public MstCity MstCity { get; private set; }

    public Action<MapCityIcon> OnClick;

    /// <summary>
    /// 都市アイコンを初期化する
    /// </summary>
    public void Initialize(MstCity mstCity)
    {
        this.MstCity = mstCity;
        // Clearing both flags hides the destination pin and the selection overlay, and tweens the
        // root back to scale 1.
        this.IsDestination = false;
        this.IsSelected = false;
        this.icon.Load(mstCity.MapCityIconPath);
        this.selection.Load(mstCity.MapCityIconPath);
        this.miniIcon.MstCity = mstCity;
    }

    /// <summary>
    /// 都市名の出力オフセット（都市アイコンの座標は、アイコンの底辺中央座標）
    /// </summary>
    public Vector2 LabelOffset {
        get { return this.labelOffset; }
    }

    /// <summary>
    /// 選択状態
    /// </summary>
    public bool IsSelected {
        set {
            // A selected icon tweens its root to 1.2 times its size over 0.2 s, and deselecting
            // tweens it back to 1. IsSelected can only be set, never read.
            var scale = value ? Vector3.one * 1.2f : Vector3.one;
            TweenScale.Begin(root.gameObject, 0.2f, scale);
            selection.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// 目的地に設定されていることを表現
    /// </summary>
    public bool IsDestination {
        get { return destinationPinAnimator.gameObject.activeSelf; }
        set { destinationPinAnimator.gameObject.SetActive(value); }
    }

    /// <summary>
    /// 都市アイコンのトーンを有効・無効に合わせて切り替える。
    /// </summary>
    public bool Enabled {
        set {
            if (value) {
                this.icon.ToneUp();
            }
            else {
                this.icon.ToneDown();
            }
        }
    }
    
    public void OnClicked()
    {
        // With no handler assigned, the click is ignored.
        if (OnClick != null) {
            OnClick(this);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws a 64-unit horizontal line centred on labelOffset, converted from local to world
        // space, so the editor shows where the city name will sit.
        Gizmos.DrawLine(transform.TransformPoint(labelOffset + new Vector2(-1, 0) * 32), transform.TransformPoint(labelOffset + new Vector2(1, 0) * 32));
    }

    
}
