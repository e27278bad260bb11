/*
 * Shows how a pending coin-shop order affects the ship: product and free container counts, plus a
 * fuel-after-charge preview for coal. The owner calls SetProduct when the selection changes and
 * SetSelectedProductAmount when only the amount changes. Both recompute every label from the ship
 * model bound in Initialize, which must run first. The buttons only forward to owner callbacks,
 * and ShowChargeEffect replays the inventory animation.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// コインショップのトランザクションコンテンツ
/// </summary>
public class CoinShopTransactContent : MonoBehaviour
{
    [SerializeField] private UILabel freeContainersValueLabel;
    [SerializeField] private UILabel currentProductContainersValueLabel;

    [SerializeField] private GameObject normalProduct;
    [SerializeField] private GameObject coalProduct;

    [SerializeField] private GameObject fuelChargePanel;
    [SerializeField] private UILabel currentFuelLabel;
    [SerializeField] private UILabel chargeFuelLabel;
    [SerializeField] private UILabel fuelLimitLabel;
    [SerializeField] private Animator inventryTextAnimator;
    [SerializeField] private Effect effect;

    private TradeShipModel tradeShip;
    private MstCityProduct selectedProduct;

    public System.Action onBuyButton;
    public System.Action onChargeFuelButton;

    // ページの初期化
    public void Initialize()
    {
        // 依存系
        tradeShip = Game.User.TradeShip;

        // 初期化
        SetProduct(null, 0);
    }

    public void SetProduct(MstCityProduct product, int selectedAmount)
    {
        selectedProduct = product;
        // A null product counts as non-coal, so Initialize's SetProduct(null, 0) shows the normal
        // panel with no fuel preview.
        var isCoal = selectedProduct != null && selectedProduct.IsCoal;

        normalProduct.SetActive(!isCoal);
        coalProduct.SetActive(isCoal);

        UpdateView(selectedAmount);
    }

    public void SetSelectedProductAmount(int amount)
    {
        UpdateView(amount);
    }

    private void UpdateView(int selectedAmount)
    {
        UpdateFuelLabels(selectedAmount);
        UpdateContainerAmountLabels(selectedAmount);
    }

    private void UpdateFuelLabels(int selectedAmount)
    {
        // 定数系
        var currentFuel = tradeShip.CurrentFuel;
        var maxFuel = tradeShip.MaxFuel;

        // 燃料補給組の表示
        if (selectedProduct != null && selectedProduct.IsCoal)
        {
            var chargeFuelAmount = selectedAmount * selectedProduct.FuelPerUnit;
            // Charged fuel is clamped to the tank, e.g. current 80, max 100, 3 units at 10 per
            // unit gives 110, shown as 100 with the full-tank text.
            var chargeFuel = Mathf.Clamp(chargeFuelAmount + currentFuel, 0, maxFuel);
            var chargeFuelText = TradeDecorator.StatusFuel(chargeFuel);
            if (chargeFuel >= maxFuel)
            {
                chargeFuelText = Localization.Format("TradeShip.Exchange.Fuel.AfterCharge", chargeFuelText);
            }

            fuelChargePanel.SetActive(true);
            chargeFuelLabel.text = chargeFuelText;
        }
        else
        {
            fuelChargePanel.SetActive(false);
        }

        currentFuelLabel.text = TradeDecorator.StatusFuel(tradeShip, false);
        fuelLimitLabel.text = TradeDecorator.StatusMaxFuel(tradeShip, false);
    }

    private void UpdateContainerAmountLabels(int selectedAmount)
    {
        // 確保されているコンテナ数 + amountでラベル組む
        var productCount = tradeShip.ProductContainers.Count + selectedAmount;
        // Each unit takes one container, e.g. 2 free with 3 ordered shows -1 free in warning
        // style.
        var freeCount = tradeShip.EmptyContainerCount - selectedAmount;
        currentProductContainersValueLabel.text = productCount.ToString();

        if (freeCount < 0)
        {
            //  オーバーしている場合のみ装飾する
            freeContainersValueLabel.text = TradeDecorator.WarningTag(freeCount.ToString());
        }
        else
        {
            freeContainersValueLabel.text = freeCount.ToString();
        }
    }

    public void ShowChargeEffect()
    {
        ResetChargeEffect();
        inventryTextAnimator.enabled = true;
        effect.Show();
    }

    /// <summary>
    /// Clearing and reassigning the runtime controller restarts the animator from its default
    /// state, so each charge replays the animation from the start.
    /// </summary>
    private void ResetChargeEffect()
    {
        var bufferController = inventryTextAnimator.runtimeAnimatorController;
        inventryTextAnimator.runtimeAnimatorController = null;
        inventryTextAnimator.runtimeAnimatorController = bufferController;
        inventryTextAnimator.enabled = false;
    }

    public void OnBuyButton()
    {
        onBuyButton?.Invoke();
    }

    public void OnChargeFuelButton()
    {
        onChargeFuelButton?.Invoke();
    }
}
