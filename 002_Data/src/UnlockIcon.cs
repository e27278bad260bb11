/*
 * Displays one unlock or reward entry: an icon loaded asynchronously by asset path, an amount
 * label hidden at zero, and a new badge. For paths containing "Costume" it also loads a gender
 * icon from a path derived from the icon path. Subclasses override SetAmountLabel to change how
 * the amount is shown.
 */
using System;
using UnityEngine;

public class UnlockIcon : MonoBehaviour
{
    [SerializeField]
    protected UI2DSprite icon;

    [SerializeField]
    protected UILabel amountLabel;

    [SerializeField]
    protected UISprite newIcon;

    [SerializeField]
    protected UI2DSprite costumeGenderIcon;

    public void Initialize(string iconPath, int amount, bool isNew)
    {
        // The amount label is set before anything else, so an override that reads subclass state
        // needs that state assigned before this method is called.
        SetAmountLabel(amount);
        newIcon.gameObject.SetActive(isNew);
        CreateUnlockIcon(iconPath);

        // パスにCostumeが含まれる場合は衣装アイテムの追加である
        if (iconPath.IndexOf("Costume") != -1)
        {
            // Asset読み込みよりもiconやnewアイコンの設定が先に行われるように、
            // 敢えてここでenabledをtrueにしています
            costumeGenderIcon.enabled = true;
            SingletonBehaviour<AssetManager>.Instance.Get(
                CostumeItemModel.ExtractGenderIconPath(iconPath),
                (Sprite sprite) => {
                    costumeGenderIcon.sprite2D = sprite;
                }
            );
        }
    }

    protected virtual void SetAmountLabel(int amount)
    {
        if (amount == 0)
        {
            amountLabel.gameObject.SetActive(false);
        }
        else
        {
            amountLabel.gameObject.SetActive(true);
            // A non-zero amount gets a plus sign in front, so 3 shows as "+3".
            amountLabel.text = "+" + amount;
        }
    }

    /// <summary>
    /// AssetからパスよりLogoImageを表示する
    /// </summary>
    /// <param name="path">LogoImageのパス</param>
    private void CreateUnlockIcon(string path)
    {
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(
            path,
            sprite => {
                // The load may finish after this object or its sprite has been destroyed, so the
                // sprite is assigned only while both still exist.
                if (this != null && icon != null)
                {
                    icon.sprite2D = sprite;
                }
            }
        );
    }
}
