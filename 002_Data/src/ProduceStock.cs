/*
 * The view for one facility slot: a number label and, while the slot is busy, the product icon and
 * a remaining-time widget. The widget is created once per stock. It forwards crystal spending to
 * the slot. It also subscribes to the slot counter, so completion raises OnCompleted with this
 * stock.
 */
using UnityEngine;
using Model;
using System;

public class ProduceStock : MonoBehaviour
{
    [SerializeField]
    protected UI2DSprite itemIcon;

    [SerializeField]
    protected GameObject remainingTimeRoot;
    
    [SerializeField]
    protected UILabel slotNumberLabel;

    RemainingTime remainingTime;

    int remainTimeDepth;
    
    public System.Action<ProduceStock> OnCompleted;

    public FacilitySlot slot;

    public void Initialize(FacilitySlot slot, int remainTimeDepth)
    {
        this.slot = slot;
        this.remainTimeDepth = remainTimeDepth;
    }

    public void UpdateSlotNumber(int slotNumber){
        slotNumberLabel.text = slotNumber.ToString();
    }
    
    /// <summary>
    /// Idle or missing slots keep their current view. An icon and timer are set only when the slot
    /// is busy and has a product.
    /// </summary>
    public virtual void UpdateDropItemView()
    {
        if (slot == null || slot.IsWaiting)
        {
            // 未使用の場合は更新しない
            return;
        }
        var producingItem = slot.ProducingItem;
        if (producingItem != null && slot.IsUtilizing)
        {
            SetProduceItemIcon(producingItem);
            SetRemainingTimer();
        }
    }

    /// <summary>
    /// The guard keeps one timer and one subscription to the counter's completion event, even
    /// though UpdateDropItemView runs on every page update.
    /// </summary>
    protected void SetRemainingTimer()
    {
        if (remainingTime != null)
        {
            return;
        }

        remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
        remainingTime.Initialize(slot.Counter);
        remainingTime.OnCrystalUsed = (int crystal, System.Action<int, Vector3> callback) =>{
            slot.OnChopTime(crystal, callback);
        };
        remainingTime.BaseDepth = remainTimeDepth;
        Util.Reparent(remainingTimeRoot, remainingTime.gameObject);
        slot.Counter.OnCompleted += Complete;
    }

    void Complete()
    {
        if (OnCompleted != null)
        {
            OnCompleted(this);
        }
    }
    
    void OnDestroy()
    {
        // Unsubscribes only while the slot is still busy.
        if(slot.IsUtilizing){
            slot.Counter.OnCompleted -= Complete;
        }
    }

    void SetProduceItemIcon(MstItem mstItem)
    {
        // The icon loads asynchronously and is assigned when the asset manager calls back with the
        // sprite.
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, sprite => itemIcon.sprite2D = sprite);
    }
}
