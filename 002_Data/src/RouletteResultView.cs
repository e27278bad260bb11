/*
 * Shows a won prize's icon, loaded asynchronously from an asset path, and plays a sound on start.
 * A click closes it with a confirm sound unless it is animating.
 */
using UnityEngine;

/// <summary>
/// ルーレット結果表示ビュー
/// </summary>
public class RouletteResultView : BaseUI
{
    [SerializeField]
    UI2DSprite icon;

	public void Start()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_etc_roulette_get");
		BaseDepth = UIPanel.nextUnusedDepth;
	}

    public void Initialize(string imagePath)
    {
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(imagePath, s=> {icon.sprite2D = s;});
    }

    public void OnClick()
    {
		if(IsAnimating) { return; }
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide2");
        Close();
    }
}
