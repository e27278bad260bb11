/*
 * Base for a fuel-charging panel that shows maximum, required, current and after-charge fuel, and
 * enables the charge button only when some fuel is selected. Initialize or InitializeWithEvent
 * must run first to capture the parent view and the user. Setup then lets the subclass fill
 * fuelAmountView before the labels and button read its total. Subclasses implement ChargeFuel,
 * which the button click forwards to, and can call ShowChargeEffect after a successful charge.
 */
using Model;
using UniLinq;
using UniRx;
using UnityEngine;

public abstract class TradeShipChargeFuelPanel : MonoBehaviour
{
    [SerializeField]
    private UIButton chargeFuelButton;

    [SerializeField]
    private UILabel maxFuelLabel;

    [SerializeField]
    private UILabel requiredFuelLabel;

    [SerializeField]
    private UILabel beforeFuelLabel;

    [SerializeField]
    private UILabel afterFuelLabel;

    [SerializeField]
    private Animator inventryTextAnimator;

    [SerializeField]
    private Effect effect;

    [SerializeField]
    protected TradeShipFuelAmountView fuelAmountView;

    protected UserModel user;

    protected NavigationUI parentView;

    protected TradeShipVoyageEventModel voyageEvent;

    public UIButton ChargeFuelButton
    {
        get { return chargeFuelButton; }
    }

    public void Initialize(NavigationUI parentView)
    {
        this.parentView = parentView;
        user = Game.User;
    }

    /// <summary>
    /// The event is stored before the shared initialization runs, so it is already set for any
    /// later subclass code.
    /// </summary>
    public void InitializeWithEvent(NavigationUI parentView, TradeShipVoyageEventModel voyageEvent)
    {
        this.voyageEvent = voyageEvent;
        Initialize(parentView);
    }

    public void Setup()
    {
        InitializeFuelView();
        ApplyMaxFuelLabel();
        ApplyChargeView();
    }

    protected abstract void InitializeFuelView();

    private void ApplyMaxFuelLabel()
    {
        maxFuelLabel.text = TradeDecorator.StatusMaxFuel(user.TradeShip);
        requiredFuelLabel.text = TradeDecorator.StatusRequiredFuel(user.TradeShip);
    }

    protected void ApplyChargeView()
    {
        ApplyChargeFuelLabel();
        ApplyFuelButton();
    }

    private void ApplyChargeFuelLabel()
    {
        beforeFuelLabel.text = TradeDecorator.StatusFuel(user.TradeShip);

        int fuelCount = fuelAmountView.TotalChargeFuel;
        // The projected fuel is clamped to the tank. For example, current 50 plus 80 selected with
        // max 100 shows 100. The count is formatted as that many minutes, converted to seconds for
        // the hour/minute text.
        int fuelAmount = Mathf.Clamp(fuelCount + user.TradeShip.CurrentFuel, 0, user.TradeShip.MaxFuel);
        afterFuelLabel.text = GameTimeHelper.GetHourMiniteText(fuelAmount*GameTimeHelper.SECONDS_MINUTE, true);
    }

    private void ApplyFuelButton()
    {
        // Only a positive total enables charging; an empty or zero selection disables the button.
        bool isOpen = fuelAmountView.TotalChargeFuel > 0;
        if (isOpen)
        {
            chargeFuelButton.isEnabled = true;
        }
        else
        {
            chargeFuelButton.isEnabled = false;
        }
    }

    protected abstract void ChargeFuel();

    protected void ShowChargeEffect()
    {
        ResetChargeEffect();
        inventryTextAnimator.enabled = true;
        effect.Show();
    }

    private void ResetChargeEffect()
    {
        // Reassigning the same controller restarts the animator from its initial state. Disabling
        // it keeps the animation idle until ShowChargeEffect enables it again.
        RuntimeAnimatorController controller = inventryTextAnimator.runtimeAnimatorController;
        inventryTextAnimator.runtimeAnimatorController = null;
        inventryTextAnimator.runtimeAnimatorController = controller;

        inventryTextAnimator.enabled = false;
    }

    /// <summary>
    /// Resetting on disable means the effect never resumes partway through when the panel is shown
    /// again.
    /// </summary>
    private void OnDisable()
    {
        ResetChargeEffect();
    }

    public void OnChargeFuelButtonClick()
    {
        ChargeFuel();
    }
}
