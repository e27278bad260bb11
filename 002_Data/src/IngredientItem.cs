/*
 * Shows one recipe ingredient as an icon plus an "owned/needed" label, greying the icon and
 * turning the owned count red when the player has fewer than needed.
 */
using Model;
using UnityEngine;

public class IngredientItem : MonoBehaviour
{
    [SerializeField] UI2DSprite icon;
    [SerializeField] UILabel numLabel;

    public void Initialize(ItemModel item, int indicateNum)
    {
        string numColor = string.Empty;

        // Clears any earlier sprite so a reused row does not keep the old image until the load
        // callback assigns the new one.
        icon.sprite2D = null;

        UpdateView(item);

        if (item.amount < indicateNum)
        {
            icon.color = Color.gray;
            numColor = "[FF0000]";
        }
        else
        {
            icon.color = Color.white;
        }

        // NGUI color tags: with 2 owned and 5 needed this gives "[FF0000]2[-]/5", red owned count;
        // when enough is owned the prefix is empty and the "[-]" closing tag has no effect.
        numLabel.text = numColor + item.amount.ToString() + "[-]/" + indicateNum.ToString();

    }

    void UpdateView(ItemModel item)
    {

        AssetManager.Instance.Get<Sprite>(item.Mst.ImagePath, (Sprite sprite) =>
        {
            icon.sprite2D = sprite;
        });
    }

    public void SetIconColor(Color color)
    {
        icon.color = color;
    }
}
