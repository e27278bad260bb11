/*
 * One tappable colour cell in the costume picker. Initialize stores the costume, colour and amount
 * and draws the cell. A tap is forwarded through onClick unless the cell is marked empty-invalid.
 * The highlight sprite's active state doubles as the selection flag that the picker reads and
 * writes. ItemTuple is rebuilt from the stored fields on every read.
 */
using UnityEngine;
using System;

public class CostumeColorPickerItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite icon;

    [SerializeField]
    private UILabel amountLabel;

    [SerializeField]
    private UI2DSprite genderIcon;

    [SerializeField]
    private UISprite selection;

    private int amount;
    private bool invalidateEmpty;

    /// <summary>
    /// Created lazily on first use by the IconLoader property and reused after that.
    /// </summary>
    SpriteIconLoader iconLoader;

    public Action<CostumeColorPickerItem> onClick;

    public Model.MstCostumeColor MstCostumeColor
    {
        get;
        private set;
    }
    public Model.MstCostume MstCostume
    {
        get;
        private set;
    }

    public CostumeItemTuple ItemTuple
    {
        get
        {
            // A new tuple is built on every read; the picker compares cells through its Tuple
            // value.
            return new CostumeItemTuple(MstCostume, MstCostumeColor, amount);
        }
    }

    public void Initialize(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor, int amount, bool invalidateEmpty = false)
    {
        this.MstCostume = mstCostume;
        this.MstCostumeColor = mstCostumeColor;
        this.amount = amount;
        this.invalidateEmpty = invalidateEmpty;
        UpdateView();
    }

    private SpriteIconLoader IconLoader
    {
        get
        {
            if (iconLoader == null)
            {
                iconLoader = new SpriteIconLoader(icon, SpriteIconLoader.LoadingIconType.Mini);
            }
            return iconLoader;
        }
    }

    private void UpdateView()
    {
        // For the default costume, only colour id 1 shows the default label and loads an icon.
        // Other colours hide the amount label and load no icon.
        if (MstCostume.IsDefaultCostume)
        {
            if (MstCostumeColor.Id == 1)
            {
                amountLabel.text = Localization.Get("Common.DefaultCostume.Amount");
                LoadIcon();
            }
            else
            {
                this.amountLabel.enabled = false;
            }
        }
        else
        {
            amountLabel.text = amount.ToString();
            LoadIcon();
        }

        // Greying happens after loading, so an item with amount 0 and invalidateEmpty set ends up
        // grey.
        if (invalidateEmpty && amount <= 0)
        {
            this.icon.color = Color.gray;
            this.genderIcon.color = Color.gray;
        }
    }

    private void LoadIcon()
    {
        var resourceName = MstCostume.ThumbnailPath(MstCostumeColor);
        
        IconLoader.Load(resourceName);
    }

    public bool Selection
    {
        get 
        { 
            return selection.gameObject.activeSelf;
        }
        set 
        {
            selection.gameObject.SetActive(value);
        }
    }

    public void OnTap()
    {
        // Uses the same rule as the grey-out, so greyed cells never raise onClick.
        if (this.invalidateEmpty && amount <= 0)
        {
            return;
        }

        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void SetRequireAmountLabel(int requireAmount)
    {
        // Red marks a shortfall, and [-] closes the colour tag. An amount of 3 against 5 shows a
        // red "3/5"; 5 against 5 shows white.
        var color = amount >= requireAmount ? Color.white : Color.red;
        var colorTag = Util.GetColorBBCode(color);
		amountLabel.text = colorTag + amount + "[-]/" + requireAmount;
    }

    public void SetEnableTaped(bool enable)
    {
        // The highlight and the collider are switched together, so a disabled cell is both
        // unhighlighted and untappable.
        this.Selection = enable;
		this.GetComponent<Collider>().enabled = enable;
    }
}
