/*
 * Sums up the value of a trade: the total of containers with known prices plus the value gained
 * from crystals, the number of containers whose price is still unknown, and the coin and crystal
 * amounts. The crystal amount turns red when the user holds fewer crystals than needed.
 * UpdateCrystalLabelColor is public so it can be run again without a full Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TradeValueDetailView : MonoBehaviour
{
    [SerializeField] private UILabel clarifiedValueLabel;
	[SerializeField] private UILabel unClarifiedCountLabel;
    [SerializeField] private UILabel coinLabel;
    [SerializeField] private UILabel crystalLabel;
    [SerializeField] private UILabel oneCrystalValueLabel;

    private int crystal;

    public void Initialize(TradeShipCityModel city, List<TradeShipProductContainerModel> containers, int coin, int crystal)
    {
        this.crystal = crystal;

        // クリスタル交換の価値表示を変更
        if (oneCrystalValueLabel != null)
        {
            oneCrystalValueLabel.text = Localization.Format("TradeShip.Exchange.OneCrystalValue", Game.Mst.TradeSetting.CrystalLocalPrice);
        }

        // 確定分の足し算
        var value = containers.Where(c => !c.IsUnknownPrice(city)).Sum(c => c.LocalPrice(city));
        // クリスタル交換分足し算
        value += TradeExchangeView.CalcRaisingValueByCrysral(crystal);
        // 未確定分のアイテム数
        var unclearCount = containers.Where(c => c.IsUnknownPrice(city)).Count();

        clarifiedValueLabel.text = value.ToString();
        unClarifiedCountLabel.text = Localization.Format("TradeShip.ProductContainer.Amount", unclearCount);
        coinLabel.text = coin.ToString();
        crystalLabel.text = crystal.ToString();

        UpdateCrystalLabelColor();
    }

    public void UpdateCrystalLabelColor()
    {
        // Holding exactly the required amount counts as enough and keeps the label white.
        bool isLack = Game.User.Crystal < crystal;
        if (isLack)
        {
            crystalLabel.color = DefaultColor.warningRed;
        }
        else
        {
            crystalLabel.color = Color.white;
        }
    }
}
