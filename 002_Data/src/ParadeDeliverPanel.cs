/*
 * Runs the panel where the player delivers the item or costume a noble demands. The player picks
 * an amount with the plus and minus buttons and sees the rewards that amount would earn.
 * Initialize stores the noble, the owning window and two callbacks, builds a ProductItem for the
 * demanded goods, and then UpdateView lays out either the completed state or the active state.
 * Delivering goes through an OK/Cancel dialog, or through a crystal shortage dialog when the
 * chosen amount is more than the player owns. On success, DeliverResult grants rewards locally,
 * lowers stock, calls onNobleChanged and redraws. A server conflict shows its message and calls
 * onDeliverConflict. A pending help request locks delivery, change and reduce.
 */
using UnityEngine;
using UniRx;

public class ParadeDeliverPanel : MonoBehaviour
{
    /// <summary>
    /// Lowest amount the plus/minus controls allow; the minus button is disabled once deliverAmount
    /// reaches it.
    /// </summary>
    const int MinAmount = 1;

    [SerializeField] UIButton plusButton;
    [SerializeField] UIButton minusButton;
    [SerializeField] UIButton deliverButton;
    [SerializeField] UILongPress plusLongPress;
    [SerializeField] UILongPress minusLongPress;
    [SerializeField] UILabel requiredAmountLabel;
    [SerializeField] UILabel ownAmountLabel;
    [SerializeField] UILabel deliverAmountLabel;
    [SerializeField] UILabel paradePointLabel;
    [SerializeField] UILabel rankPointLabel;
    [SerializeField] UILabel expLabel;
    [SerializeField] UILabel moneyLabel;
    [SerializeField] ProductItemIcon itemIcon;

    [SerializeField] UIButton changeButton;
    [SerializeField] UIButton reduceButton;

    [SerializeField] UIButton finishButton;
    [SerializeField] ParadeNobleSprite nobleSprite;

    [SerializeField] UIButton requestHelpButton;
    [SerializeField] UIButton cancelHelpButton;

    [SerializeField] GameObject deliverAmountArea;
    [SerializeField] GameObject friendRequestIcon;
    [SerializeField] GameObject rewardArea;
    [SerializeField] GameObject demandArea;
    [SerializeField] GameObject demandComplete;

    [SerializeField] GameObject disableChangeButtonIcon;
    [SerializeField] GameObject disableReduceButtonIcon;
    [SerializeField] GameObject disableFriendRequestButtonIcon;
    [SerializeField] UILabel disableChangeButtonLabel;
    [SerializeField] UILabel disableReduceButtonLabel;

    [SerializeField] GameObject friendDeliveryBadge;
    [SerializeField] UILabel friendDeliveryBadgeLabel;

    ShortageItemDialog shortageDialog;
    ParadeNobleModel noble;
    ProductItem productItem;
    /// <summary>
    /// Amount the player plans to deliver. It may be more than owned stock, which sends delivery
    /// down the crystal path. The tap handlers keep it between MinAmount and RemainAmount.
    /// </summary>
    int deliverAmount;
    ParadeDeliverWindow baseUI;
    /// <summary>
    /// ParadeDeliverWindow passes its UpdateView here, so a noble change redraws the whole window
    /// and re-initializes this panel.
    /// </summary>
    System.Action onNobleChanged;
    /// <summary>
    /// ParadeDeliverWindow passes its Initialize here, so a delivery conflict reloads the noble
    /// from the server.
    /// </summary>
    System.Action onDeliverConflict;

    public void Initialize(ParadeNobleModel noble, ParadeDeliverWindow baseUI, System.Action onNobleChanged, System.Action onDeliverConflict)
    {
        this.noble = noble;
        this.baseUI = baseUI;
        this.onNobleChanged = onNobleChanged;
        this.onDeliverConflict = onDeliverConflict;
        // Must run before UpdateView, which reads productItem.Amount() for the default amount and
        // the labels.
        InitializeProduct();
        UpdateView();
    }

    void InitializeProduct()
    {
        // A demand is either a plain item or a costume with a color. The stock counter and the
        // icon are built from the same branch so they match.
        if (noble.Demand.IsItem)
        {
            productItem = new ProductItem(noble.Demand.MstItem);
            itemIcon.Initialize(noble.Demand.MstItem);
        }
        else
        {
            productItem = new ProductItem(noble.Demand.MstCostume, noble.Demand.MstCostumeColor);
            itemIcon.Initialize(noble.Demand.MstCostume, noble.Demand.MstCostumeColor);
        }
    }

    void UpdateView()
    {
        // In the completed layout, the complete banner and the finish button replace the reward
        // area, the demand area and the deliver button.
        SwitchDemandCompleteWindow(noble.Demand.IsCompleted);
        SwitchFinishButton(noble.Demand.IsCompleted);

        if (noble.Demand.IsCompleted)
        {
            // In the completed branch, deliverAmount is not recalculated. DisableUserActions must
            // come after UpdateDemandPanel, because UpdatePlusMinusButtonEnable would otherwise
            // re-enable plus and minus.
            SwitchFinishButtonSprite();
            UpdateDemandPanel();
            DisableUserActions();
        }
        else
        {
            // The default amount is set first so the labels and reward preview use it.
            // SwitchUserActions then applies the help-request lock.
            SettingDeliverAmount();
            UpdateDemandPanel();
            SwitchUserActions();
        }

        // Refreshed in both branches, because friend deliveries can be unread even after the
        // demand is complete.
        UpdateFriendDeliveryBadge();
    }

    void SwitchDemandCompleteWindow(bool isComplete)
    {
        demandComplete.SetActive(isComplete);
        rewardArea.SetActive(!isComplete);
        demandArea.SetActive(!isComplete);
    }

    void SettingDeliverAmount()
    {
        // Default amount. Owning 0 gives 1, which shows red and would use crystals. Owning 3 with
        // 5 remaining gives 3. Owning 8 with 5 remaining gives 5.
        if (productItem.Amount() <= 0) deliverAmount = 1;
        else if (productItem.Amount() <= noble.Demand.RemainAmount) deliverAmount = productItem.Amount();
        else deliverAmount = noble.Demand.RemainAmount;
    }

    void DisableUserActions()
    {
        // For a completed demand, change, reduce and help are all switched off, and their disabled
        // icons and labels are shown.
        changeButton.isEnabled = false;
        reduceButton.isEnabled = false;

        DisableRequestHelpButtons();

        disableChangeButtonIcon.SetActive(true);
        disableReduceButtonIcon.SetActive(true);
        disableFriendRequestButtonIcon.SetActive(true);
        disableChangeButtonLabel.gameObject.SetActive(true);
        disableReduceButtonLabel.gameObject.SetActive(true);

        DisablePlusMinusButton();
    }

    void DisableRequestHelpButtons()
    {
        requestHelpButton.isEnabled = false;
        cancelHelpButton.isEnabled = false;
    }

    void DisablePlusMinusButton()
    {
        minusButton.isEnabled = false;
        plusButton.isEnabled = false;
    }

    void SwitchFinishButtonSprite()
    {
        nobleSprite.SwitchFinishButtonSprite(noble.NobleType);
    }

    /// <summary>
    /// Redraws everything that depends on deliverAmount or help state. The plus and minus handlers
    /// call it after every step.
    /// </summary>
    void UpdateDemandPanel()
    {
        UpdateAmountLabel();
        UpdatePlusMinusButtonEnable();
        UpdateRewardLabel();
        UpdateRequestHelpButtons();
    }

    void UpdateAmountLabel()
    {
        requiredAmountLabel.text = noble.Demand.RemainAmount.ToString();
        ownAmountLabel.text = productItem.Amount().ToString();
        deliverAmountLabel.text = deliverAmount.ToString();

        // Red uses the same test as OnDeliverButtonTap, so red means the delivery will need
        // crystals.
        if (deliverAmount > productItem.Amount()) deliverAmountLabel.color = Color.red;
        else deliverAmountLabel.color = Color.black;
    }

    void UpdatePlusMinusButtonEnable()
    {
        // With 5 remaining and 5 selected, plus is off and minus is on. With 1 selected, minus is
        // off.
        minusButton.isEnabled = deliverAmount > MinAmount;
        plusButton.isEnabled = deliverAmount < noble.Demand.RemainAmount;
    }

    void UpdateRewardLabel()
    {
        // The demand model computes each reward from the chosen amount, so the preview follows
        // every plus/minus step.
        paradePointLabel.text = noble.Demand.ParadePoint(deliverAmount).ToString();
        rankPointLabel.text = noble.Demand.RankPoint(deliverAmount).ToString();
        expLabel.text = noble.Demand.Exp(deliverAmount).ToString();
        moneyLabel.text = noble.Demand.Money(deliverAmount).ToString();
    }

    void UpdateRequestHelpButtons()
    {
        requestHelpButton.gameObject.SetActive(!noble.Demand.HelpRequested);
        cancelHelpButton.gameObject.SetActive(noble.Demand.HelpRequested);
    }

    void SwitchFinishButton(bool isFinish)
    {
        deliverButton.gameObject.SetActive(!isFinish);
        finishButton.gameObject.SetActive(isFinish);
    }

    /// <summary>
    /// Used for both taps and repeated long-press ticks. The decrement is guarded, and the long
    /// press is stopped at MinAmount so repeats end at the boundary.
    /// </summary>
    public void OnMinusButtonTap(float pressedTime)
    {
        if (deliverAmount > MinAmount)
        {
            deliverAmount--;
        }
        UpdateDemandPanel();
        if (deliverAmount <= MinAmount) minusLongPress.StopPress();
    }

    /// <summary>
    /// Mirrors the minus handler, with RemainAmount as the cap. Reaching the cap stops the long
    /// press.
    /// </summary>
    public void OnPlusButtonTap(float pressedTime)
    {
        if (deliverAmount < noble.Demand.RemainAmount)
        {
            deliverAmount++;
        }
        UpdateDemandPanel();
        if (deliverAmount >= noble.Demand.RemainAmount) plusLongPress.StopPress();
    }

    public void OnDeliverButtonTap()
    {
        // Owning 2 and choosing 4 goes to DeliverWithCrystal. Owning 4 and choosing 4 goes to
        // Deliver.
        if (deliverAmount > productItem.Amount()) DeliverWithCrystal();
        else Deliver();
    }

    public void OnFinishButtonTap()
    {
        // The finish button is only visible on a completed demand. It starts the parade cheering
        // and closes the owning window.
        ParadeManager.Instance.StartParadeCheering();
        baseUI.Close();
    }

    public void OnChangeButtonTap()
    {
        // The angry-count limit is checked before the level check and shows a butler popup
        // instead.
        if (noble.IsAngryCountMax)
        {
            ButlerMessagePopup.Generate(Localization.Get("ParadeDeliverPanel.AngryLimit.Butler.ConfirmMessage"),
                                          AnimationRequest.Avatar.Hate(),
                                          null,
                                          Localization.Get("ParadeDeliverPanel.AngryLimit.System.ConfirmMessage"));
            return;
        }

        // If the user's state does not allow a demand change for this noble type, the noble's own
        // avatar comment window explains why.
        if (!ParadeNobleModel.IsChangeDemandLevel(Game.User, noble.NobleType))
        {
            var w = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>();
            w.Initialize(noble.ToAvatarModel(),
                           ParadeNobleDecorator.CanNotChangeDemandMessage(noble),
                           Localization.Get("ParadeDeliverPanel.CanNotChange.Tips"),
                           AnimationRequest.Parade.Hate());
            return;
        }

        var confirmWindow = AttentionConfirmWindow.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Change.Confirm.Message"),
                                                                      Localization.Get("ParadeDeliverWindow.Change.Confirm.SubMessage"),
                                                                      "AttentionSmallConfirmWindow");
        confirmWindow.AttentionColor = DefaultColor.ocher;
        // The change request is sent only on OK and runs under a transparent UI lock. On success,
        // onNobleChanged redraws the window with the new demand. A conflict just shows its
        // message.
        confirmWindow.onOK = w => {
            noble.ChangeDemand()
                 .WithLock(UIManager.LockType.Transparent)
                 .Done(_ => onNobleChanged())
                 .Conflict(msg => ConfirmWindow.GenerateOK(msg))
                 .AddTo(this);
        };

    }

    public void OnReduceButtonTap()
    {
        if (noble.IsAngryCountMax)
        {
            ButlerMessagePopup.Generate(Localization.Get("ParadeDeliverPanel.AngryLimit.Butler.ConfirmMessage"),
                                          AnimationRequest.Avatar.Hate(),
                                          null,
                                          Localization.Get("ParadeDeliverPanel.AngryLimit.System.ConfirmMessage"));
            return;
        }


        // A demand with 1 or fewer remaining cannot be reduced further, so the noble's comment
        // window is shown instead.
        if (noble.Demand.RemainAmount <= 1)
        {
            var w = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>();
            w.Initialize(noble.ToAvatarModel(),
                           ParadeNobleDecorator.CanNotReduceDemandMessage(noble),
                           Localization.Get("ParadeDeliverPanel.CanNotReduce.Tips"),
                           AnimationRequest.Parade.Hate());
            return;
        }

        var confirmWindow = AttentionConfirmWindow.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Reduce.Confirm.Message"),
                                                                      Localization.Get("ParadeDeliverWindow.Reduce.Confirm.SubMessage"),
                                                                      "AttentionSmallConfirmWindow");
        confirmWindow.AttentionColor = DefaultColor.ocher;
        confirmWindow.onOK = w => {
            noble.ReduceDemand()
                 .WithLock(UIManager.LockType.Transparent)
                 .Done(_ => onNobleChanged())
                 .Conflict(msg => ConfirmWindow.GenerateOK(msg))
                 .AddTo(this);
        };
    }

    public void OnRequestHelpButtonTap()
    {
        // On success, SwitchUserActions re-reads HelpRequested, which swaps the request/cancel
        // buttons and locks or unlocks delivery.
        noble.Demand
             .RequestHelp()
             .Done(_ => SwitchUserActions())
             .Conflict(msg => ConfirmWindow.GenerateOK(msg))
             .AddTo(this);
    }

    public void OnCancelHelpButtonTap()
    {
        noble.Demand
             .CancelHelp()
             .Done(_ => SwitchUserActions())
             .Conflict(msg => ConfirmWindow.GenerateOK(msg))
             .AddTo(this);
    }

    public void OnHelpedFriendListButtonTap()
    {
        // The badge is refreshed when the friend delivery window goes away, so the unread count is
        // read again afterwards.
        var w = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeFriendDeliveryWindow>();
        w.OnDisappeared = () => UpdateFriendDeliveryBadge();
    }

    /// <summary>
    /// While help is requested, the amount area is hidden, deliver, change and reduce are disabled
    /// with their disabled markers shown, and the friend request icon appears. It is the other way
    /// round otherwise. Plus and minus are left as they are.
    /// </summary>
    void SwitchUserActions()
    {
        requestHelpButton.gameObject.SetActive(!noble.Demand.HelpRequested);
        cancelHelpButton.gameObject.SetActive(noble.Demand.HelpRequested);
        friendRequestIcon.SetActive(noble.Demand.HelpRequested);
        deliverAmountArea.SetActive(!noble.Demand.HelpRequested);
        deliverButton.isEnabled = !noble.Demand.HelpRequested;
        changeButton.isEnabled = !noble.Demand.HelpRequested;
        reduceButton.isEnabled = !noble.Demand.HelpRequested;
        disableChangeButtonIcon.SetActive(noble.Demand.HelpRequested);
        disableReduceButtonIcon.SetActive(noble.Demand.HelpRequested);
        disableChangeButtonLabel.gameObject.SetActive(noble.Demand.HelpRequested);
        disableReduceButtonLabel.gameObject.SetActive(noble.Demand.HelpRequested);

        UpdateRequestHelpButtons();
    }

    void Deliver()
    {
        var confirmWindow = ConfirmWindow.GenerateOKCancel(Localization.Get("ParadeDeliverPanel.ConfirmDeliver.Message"));
        confirmWindow.onCancel = w => { };
        confirmWindow.onOK = w =>
        {
            // Sends the current deliverAmount under a transparent lock. Success goes to
            // DeliverResult and a conflict goes to OnDeliverConflict.
            noble.Demand.Deliver(deliverAmount)
                        .WithLock(UIManager.LockType.Transparent)
                        .Done(_ => DeliverResult())
                        .Conflict(OnDeliverConflict)
                        .AddTo(this);
        };
    }

    void DeliverWithCrystal()
    {
        if (noble.Demand.IsItem)
        {
            // For an item, the dialog gets the user's owned item record. For a costume, it gets
            // the costume and color ids. It later supplies NeedCrystalAmount for the crystal
            // charge.
            shortageDialog = ShortageItemDialog.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Confirm.Message.Shortage"),
                                                                     Game.User.Items.FindByMstID(noble.Demand.MstItem.Id),
                                                                     deliverAmount,
                                                                     string.Empty);
        }
        else
        {
            shortageDialog = ShortageItemDialog.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Confirm.Message.Shortage"),
                                                                     noble.Demand.MstCostume.Id,
                                                                     noble.Demand.MstCostumeColor.Id,
                                                                     deliverAmount,
                                                                     string.Empty);
        }

        // On success, applyMethod first receives the dialog's NeedCrystalAmount, and then rewards
        // are applied. On conflict, the dialog is closed before the shared conflict handling runs.
        shortageDialog.onUseCrystal = applyMethod => {
            SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
            noble.Demand
                 .DeliverWithCrystal(deliverAmount)
                 .WithLock(UIManager.LockType.Transparent)
                 .Done(_ => applyMethod(shortageDialog.NeedCrystalAmount, Vector3.zero))
                 .Done(_ => DeliverResult())
                 .Conflict(_ => shortageDialog.Close())
                 .Conflict(OnDeliverConflict)
                 .AddTo(this);
        };
    }

    /// <summary>
    /// The message is shown before the callback, which in the window reloads the noble.
    /// </summary>
    void OnDeliverConflict(string msg)
    {
        ConfirmWindow.GenerateOK(msg);
        onDeliverConflict();
    }

    /// <summary>
    /// GainReward reads deliverAmount before anything redraws. Stock is lowered locally, then
    /// onNobleChanged redraws the window and re-initializes this panel, and UpdateView refreshes it
    /// again.
    /// </summary>
    void DeliverResult()
    {
        GainReward();
        productItem.Decrease(deliverAmount);
        onNobleChanged();
        UpdateView();
    }

    /// <summary>
    /// Rewards are applied on the client from the same per-amount formulas as the preview, and each
    /// one only when positive. Money goes straight into Game.User.Money. Rank points and exp go
    /// through IngameController. Parade points go into the summary total, with their icon sent
    /// toward the parade summary transform. Every homing icon starts at Vector3.zero.
    /// </summary>
    void GainReward()
    {
        var position = Vector3.zero;
        var cheerRegion = IngameController.Instance.IngameUIRoot.paradeSummaryTransform;
        var rankPoint = noble.Demand.RankPoint(deliverAmount);
        var exp = noble.Demand.Exp(deliverAmount);
        var totalPoint = noble.Demand.ParadePoint(deliverAmount);
        var money = noble.Demand.Money(deliverAmount);

        if (money > 0)
        {
            Game.User.Money += money;
            SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(position, money);
        }

        if (rankPoint > 0)
        {
            IngameController.Instance.AddRankPoint(rankPoint, position, IconLauncher.Type.Homing);
        }

        if (exp > 0)
        {
            IngameController.Instance.AddExp(exp, position, IconLauncher.Type.Homing);
        }

        if (totalPoint > 0)
        {
            Game.User.ParadeBundle.Summary.AddTotalPoint(totalPoint);
            SingletonBehaviour<IconLauncher>.Instance.CreateHomingParadeCheerPointIcon(position, cheerRegion, totalPoint);
        }
    }

    // 「helpedフレンドの配達が終わったときの未読数」を表示する
    void UpdateFriendDeliveryBadge()
    {
        // The badge and its number are shown only for a positive count, and hidden otherwise.
        var count = noble.UnreadFriendDeliveryCount;
        if (count > 0)
        {
            friendDeliveryBadge.SetActive(true);
            friendDeliveryBadgeLabel.text = count.ToString();
        }
        else
        {
            friendDeliveryBadge.SetActive(false);
        }

    }
}
