/*
 * Shows one row of the container sell list: the container's icon, a price of half its local value
 * in the current city rounded down, and a selection mark. Toggling the mark reports the new state
 * together with this row's container to the owner's callback. A LongPressDetailView in the row,
 * found with GetComponentInChildren, is set up for the same container.
 */
using System;
using UnityEngine;

public class TradeShipContainerShopItem : MonoBehaviour
{
    [SerializeField]
    private SpriteIcon icon;
    
    [SerializeField]
    private UILabel priceLabel;

    [SerializeField]
    private SelectionMark selectionMark;

    private TradeShipProductContainerModel container;
    
    private Action<bool, TradeShipProductContainerModel> onClick;
    
    public void Initialize(TradeShipProductContainerModel container, bool isCheck, Action<bool, TradeShipProductContainerModel> onClick)
    {
        this.onClick = onClick;
        this.container = container;
        icon.Load(container.ImagePath);
        
        selectionMark.Initialize(OnClick);
        selectionMark.Selected = isCheck;
        // The sell price is halved and floored, so a local price of 125 shows 62. The list and the
        // sale use the same formula.
        priceLabel.text = Mathf.FloorToInt(container.LocalPrice(Game.User.TradeShip.CurrentCity) / 2f).ToString();

        var detailView = GetComponentInChildren<LongPressDetailView>();
        detailView.Initialize(container);
    }
    
    private void OnClick(bool isCheck)
    {
        onClick?.Invoke(isCheck, container);
    }
}
