/*
 * Lets the user move money between their own funds and the trade ship, using a stepper that holds
 * a signed difference: negative takes money off the ship, positive loads it. Initialize computes
 * the range from the ship's capacity and current money. It is rerun after every successful edit to
 * rebuild the bounds and labels. Each stepper change refreshes the preview label and the edit
 * button, which is enabled only for a non-zero difference.
 */
using Model;
using UniRx;
using UnityEngine;

public class TradeShipEditMoneyPanel : MonoBehaviour
{
    [SerializeField]
    private SpriteIcon coinIcon;

    [SerializeField]
    private SetAmountView moneyAmount;

    [SerializeField]
    private UILabel haveMoneyLabel;

    [SerializeField]
    private UILabel maxMoneyLabel;

    [SerializeField]
    private UILabel moneyLabel;

    [SerializeField]
    private UILabel chargeMoneyLabel;

    [SerializeField]
    private UIButton editButton;

    private TradeShipModel tradeShip;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Effect effect;

    private Color buttonDefaultColor = Color.white;
    private Color buttonChangedColor = Color.yellow;

    private int haveMoney
    {
        get { return Game.User.Money; }
    }

    public void Initialize()
    {
        tradeShip = Game.User.TradeShip;
        coinIcon.Load("Icons/Item/Coin_0000");
        // For example, capacity 10 at rate 100 gives a limit of 1000. With 300 already aboard, the
        // difference ranges from -300 (empty the ship) to 700 (fill it). The threshold equals the
        // max, so the clamped stepper never turns red.
        int maxMoneyCount = tradeShip.MaxDurability*Game.Mst.TradeSetting.BaseEditMoneyRate;
        int minMoneyCount = -1*tradeShip.CurrentMoney;
        int maxCount = maxMoneyCount - tradeShip.CurrentMoney;
        moneyAmount.Initialize(minMoneyCount, maxCount, maxCount, 0, OnAmountButton);
        haveMoneyLabel.text = haveMoney.ToString();
        maxMoneyLabel.text = maxMoneyCount.ToString();
        SetMoneyLabel();
        ApplyEditButton();
    }

    private void SetMoneyLabel()
    {
        moneyLabel.text = tradeShip.CurrentMoney.ToString();
        // Previews the ship's money after the pending change, shown in yellow while the difference
        // is non-zero.
        chargeMoneyLabel.text = (tradeShip.CurrentMoney + moneyAmount.NumCount).ToString();
        if (moneyAmount.NumCount == 0)
        {
            chargeMoneyLabel.color = buttonDefaultColor;
        }
        else
        {
            chargeMoneyLabel.color = buttonChangedColor;
        }
    }

    private void ShowEffect()
    {
        ResetExpandEffect();
        animator.enabled = true;
        effect.Show();
    }

    private void ResetExpandEffect()
    {
        RuntimeAnimatorController controller = animator.runtimeAnimatorController;
        animator.runtimeAnimatorController = null;
        animator.runtimeAnimatorController = controller;

        animator.enabled = false;
    }

    private void OnDisable()
    {
        ResetExpandEffect();
    }

    public void OnAmountButton()
    {
        SetMoneyLabel();
        ApplyEditButton();
    }

    public void OnEditMoneyButton()
    {
        int moneyDiff = moneyAmount.NumCount;
        // Only a positive difference is checked against the user's money; withdrawals are bounded
        // only by the stepper's minimum.
        if (moneyDiff > haveMoney)
        {
            ConfirmWindow.GenerateOK(Localization.Get("TradeShip.EditMoney.NotEnoughMoney"));
            return;
        }

        TradeManager.ShipController.EditMoney(moneyDiff)
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ =>
            {
                // The falling-money icon gets the negated difference: loading 200 shows -200, and
                // withdrawing 200 shows +200.
                SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(transform.position, -moneyDiff);
                // Reinitialising resets the difference to 0 and recomputes the range from the
                // ship's updated money.
                Initialize();
                ShowEffect();
            })
            .AddTo(this);
    }

    private void ApplyEditButton()
    {
        bool isOpen = moneyAmount.NumCount != 0;

        if (isOpen)
        {
            editButton.isEnabled = true;
        }
        else
        {
            editButton.isEnabled = false;
        }
    }
}
