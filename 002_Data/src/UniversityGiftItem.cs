/*
 * One gift cell in the grid. When the gift is enabled, the cell shows the item and its owned count
 * against the one needed. Otherwise it shows a countdown from redrewAt to enabledAt, and redraws
 * itself when that countdown completes. The countdown widget is generated on the first Initialize
 * and reused afterwards. Spending crystals on it activates the gift, raises onActivate, redraws
 * the cell and applies the crystal spend. Taps are forwarded through onTap to the parent for
 * selection.
 */
using System;
using UnityEngine;

public class UniversityGiftItem : MonoBehaviour
{
    [SerializeField]
    private GameObject checkFrame;

    [SerializeField]
    private GameObject activatingObj;

    [SerializeField]
    private GameObject remainingTimePos;

    [SerializeField]
    private InventoryItem inventoryItem;

    private UniversityEntryModel universityEntryModel;
    public UniversityGiftModel universityGiftModel;
    private RemainingTime remainingTime;
    private RemainingCounter counter;

    public Action<UniversityGiftItem> onTap;
    public Action onActivate;

    public void Initialize(UniversityEntryModel entryModel, UniversityGiftModel giftModel, int remainTimeDepth)
    {
        universityEntryModel = entryModel;
        universityGiftModel = giftModel;

        // The widget survives re-initialization; only its counter is replaced later.
        if (remainingTime == null) {
            remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
            Util.Reparent(remainingTimePos, remainingTime.gameObject);
            remainingTime.BaseDepth = remainTimeDepth;
        }
        UpdateView();
    }

    public void SetCheckFrame(bool check)
    {
        checkFrame.SetActive(check);
    }

    public void UpdateView()
    {
        if (universityGiftModel.IsEnable) {

            // カウントダウンしない場合
            activatingObj.SetActive(true);
            remainingTimePos.SetActive(false);

            ItemModel item = Game.User.Items.FindByMstID(universityGiftModel.mstItemId);
            inventoryItem.Initialize(item);

            if (item.amount < 1)
            {
                // The count is shown against the one unit needed, red when short and white
                // otherwise; for example, zero owned reads as a red 0 over /1.
                inventoryItem.SetAmountLabelText(System.String.Format("[FF0000]{0}[-]/1", item.amount));
            }
            else {
                inventoryItem.SetAmountLabelText(System.String.Format("[FFFFFF]{0}[-]/1", item.amount));
            }

        } else {

            // カウントダウンする場合
            activatingObj.SetActive(false);
            remainingTimePos.SetActive(true);
            SetRemainingTimer();
        }
    }

    private void SetRemainingTimer()
    {
        if (remainingTime == null) {
            return;
        }

        // A running counter is stopped first, so a redraw never leaves two counters updating this
        // cell.
        if (counter != null) {
            RemainingTimeExecuter.StopTimer(counter);
        }
        counter = new RemainingCounter();
        counter.OnCompleted = () => {
            UpdateView();
        };
        // The countdown runs from the gift's redrewAt to its enabledAt.
        counter.Initialize(universityGiftModel.redrewAt.Value, universityGiftModel.enabledAt);
        RemainingTimeExecuter.StartTimer(counter);
        remainingTime.Initialize(counter);
        remainingTime.OnCrystalUsed = OnCrystalUsed;
    }

    private void OnCrystalUsed(int needCrystal, Action<int, Vector3> applyMethod)
    {
        universityEntryModel.ActivateGift(universityGiftModel)
            .WithLock(UIManager.LockType.Normal)
            .Done(_ => {
                // The activation follow-up, including the crystal spend, runs only when a crystal
                // apply method was passed in.
                if (applyMethod != null) {
                    if (onActivate != null) {
                        onActivate();
                    }
                    UpdateView();
                    applyMethod(needCrystal, Vector3.zero);
                }
            })
            .Conflict(message => {
                // On conflict the crystal window is closed before the message is shown.
                remainingTime.CloseDiamondWindow();
                global::ConfirmWindow.GenerateOK(message);
            });
    }

    void OnDestroy()
    {
        // Stops the counter so its completion no longer calls UpdateView on this destroyed cell.
        if (counter != null) {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }

    public void OnTap()
    {
        if (onTap != null) {
            onTap(this);
        }
    }
}
