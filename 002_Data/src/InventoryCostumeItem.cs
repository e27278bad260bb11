/*
 * Displays one costume stock entry as a cell with the costume icon, a gender icon derived from
 * that icon's path, an amount label and a color-pattern badge. Initialize hides both icons and
 * then loads them together. Each icon shows when its own load finishes, and a gray loading mark is
 * removed once both are done. Passing a color narrows the icon and the amount to that color and
 * hides the badge and gender icon. The parade and princess variants load a fixed icon into the
 * gender slot only.
 */
using UnityEngine;
using Model;

public class InventoryCostumeItem : MonoBehaviour
{
  [SerializeField]
  private UI2DSprite icon;

  [SerializeField]
  private UILabel amountLabel;

  // 性別アイコン
  [SerializeField]
  private UI2DSprite genderIcon;

  // 模様数
  [SerializeField]
  private GameObject colorPatternObject;
  [SerializeField]
  private UILabel colorPatternLabel;

  private MstCostumeColor mstColor;
  private LoadingIcon loadingIcon;
  public System.Action<MstCostumeColor> onTap;
  private SpriteIconLoader iconLoader;
  private SpriteIconLoader genderIconLoader;

  // この部品をセットされたコスチューム在庫を参照する
  public CostumeItemModel CostumeItem {private set; get;}

  public int IconDepth
  {
    set
    {
      icon.depth = value;
    }
  }

  public Color IconColor
  {
    set
    {
      icon.color = value;
    }
  }

  public int GenderIconDepth
  {
    set
    {
      genderIcon.depth = value;
    }
  }

  public Color GenderIconColor
  {
    set
    {
      genderIcon.color = value;
    }
  }

  public bool EnabledGenderIcon
  {
    set
    {
      genderIcon.enabled = value;
    }
  }

  public bool EnabledColorPattern
  {
    set
    {
      colorPatternObject.SetActive(value);
    }
  }

  // 残量小を表示
  public bool EnabledAmountLabel
  {
    set
    {
      amountLabel.enabled = value;
    }
  }

  /// <summary>
  /// Creates both loaders together; either loader property calls this when its own field is still
  /// null.
  /// </summary>
  private void Initialize()
  {
    iconLoader = new SpriteIconLoader(icon, SpriteIconLoader.LoadingIconType.None);
    genderIconLoader = new SpriteIconLoader(genderIcon, SpriteIconLoader.LoadingIconType.None);
  }

  private SpriteIconLoader IconLoader
  {
    get
    {
      if (iconLoader == null)
      {
        Initialize();
      }
      return iconLoader;
    }
  }

  private SpriteIconLoader GenderIconLoader
  {
    get
    {
      if (genderIconLoader == null)
      {
        Initialize();
      }
      return genderIconLoader;
    }
  }

  // コスチューム用にセットアップする
  public void Initialize(CostumeItemModel costumeItem)
  {
    // Both icons are hidden and cleared first, so a reused cell doesn't show the previous costume
    // while the new one loads.
    icon.gameObject.SetActive(false);
    icon.sprite2D = null;

    genderIcon.gameObject.SetActive(false);
    genderIcon.sprite2D = null;

    CostumeItem = costumeItem;
    LoadIcon();
    SetAmountLabelText();
    SetColorPatternObj();
  }

  public void Initialize(CostumeItemModel costumeItem, MstCostumeColor mstCostumeColor)
  {
    // mstColor is set before the other Initialize runs, because LoadIcon and SetAmountLabelText
    // read it there.
    mstColor = mstCostumeColor;
    Initialize(costumeItem);
    EnabledColorPattern = false;
    EnabledGenderIcon = false;
  }

  public void InitializeParade()
  {
    var iconPath = CostumeItemModel.GetParadeIconPath();

    // Only the gender-icon slot gets a sprite here, and the amount label and pattern badge are
    // turned off instead of being computed.
    SetGenderIcon(iconPath);
    amountLabel.enabled = false;
    EnabledColorPattern = false;
  }

  public void InitializePrincess()
  {
    var iconPath = CostumeItemModel.GetPrincessIconPath();

    SetGenderIcon(iconPath);
    amountLabel.enabled = false;
    EnabledColorPattern = false;
  }

  // あるアイテムのイメージ画像をロードするメソッド.
  private void LoadIcon()
  {
    if (CostumeItem == null)
    {
      return;
    }

    // The loading mark is created only if a previous load hasn't already left one in place.
    if (loadingIcon == null)
    {
      loadingIcon = LoadingIcon.InstantiateTo(gameObject, true, LoadingIcon.Type.Gray);
    }

    // 色味が入ってる時はサムネイル用のパスから取る.
    var iconPath = CostumeItem.MstCostume.ThumbnailPath(mstColor);
    var iconGenderPath = CostumeItemModel.ExtractGenderIconPath(iconPath);

    // The loading mark is removed only after both the costume and the gender icon loads have
    // finished.
    UniPromise.Promises.AllDone(SetCostumeIcon(iconPath), SetGenderIcon(iconGenderPath)).Done(_ =>
      {
        // ローディングマーク削除
        if (loadingIcon != null)
        {
          loadingIcon.Destroy();
          loadingIcon = null;
        }
      });
  }

  private UniPromise.Promise<UniRx.Unit> SetCostumeIcon(string iconPath)
  {
    return IconLoader.Load(iconPath).Done(_ =>
    {
      icon.gameObject.SetActive(true);
    }).AsUnit();
  }

  private UniPromise.Promise<UniRx.Unit> SetGenderIcon(string iconPath)
  {
    return GenderIconLoader.Load(iconPath).Done(_ => 
    {
      genderIcon.gameObject.SetActive(true);
    }).AsUnit();
  }

  // テキストを設定
  private void SetAmountLabelText()
  {
    // With no costume the label reads 0. With no color it shows the total across all colors, and
    // with a color only that color's count.
    if (CostumeItem == null)
    {
      amountLabel.text = "0";
    }
    else if (mstColor == null)
    {
      amountLabel.text = CostumeItem.TotalAmount.ToString();
    }
    else
    {
      amountLabel.text = CostumeItem.AmountOfColor(mstColor).ToString();
    }
  }

  // 模様数
  private void SetColorPatternObj()
  {
    if (CostumeItem == null)
    {
      EnabledColorPattern = false;
      return;
    }

    // Example: with 8 colors in the master list, a non-default costume that has 3 colors shows the
    // badge labeled 3, and one that has 8 hides it.
    int colorCount = CostumeItem.MstCostume.Colors.Count;
    // The pattern badge is hidden when the costume already has at least as many colors as the
    // master list, or when it is a default costume. Otherwise this method turns the badge back on.
    if (colorCount >= Game.Mst.CostumeColors.Count || CostumeItem.MstCostume.IsDefaultCostume)
    {
      EnabledColorPattern = false;
      return;
    }

    EnabledColorPattern = true;
    this.colorPatternLabel.text = Localization.Format(
            "InventoryCostumeItem.ColorCount", colorCount);
  }

  public void SetAmountLabelText(int amount)
  {
    amountLabel.text = amount.ToString();
  }

  public void SetAmountLabelText(string text)
  {
    amountLabel.text = text;
  }

  public void SetColor(Color color)
  {
    icon.color = color;
    amountLabel.color = color;
  }

  public void OnTap()
  {
    if (onTap != null)
    {
      onTap(mstColor);
    }
  }
}
