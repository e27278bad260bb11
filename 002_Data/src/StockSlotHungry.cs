/*
 * Refreshes a StockSlot's draw order on 2D collisions while the slot is disabled (Hungry or Wait).
 * Through the slot's onEnabled and onDisabled callbacks it keeps its own enabled state opposite to
 * the slot's.
 */
using UnityEngine;

public class StockSlotHungry : MonoBehaviour {
    private StockSlot stockSlot;

    void Start() {
        stockSlot = GetComponent<StockSlot>();
        stockSlot.onEnabled = SwitchEnabled;
        stockSlot.onDisabled = SwitchEnabled;
        enabled = !stockSlot.enabled;
    }

    void SwitchEnabled() {
        if (stockSlot != null) {
            enabled = !stockSlot.enabled;
        } else {
            enabled = false;
        }
    }

    void OnCollisionStay2D() {
        // Unity still sends collision messages to disabled behaviours, so the enabled flag is
        // checked by hand.
        if (!enabled) { return; }
        if (stockSlot == null) { return; }

        stockSlot.UpdateForDisabled();
    }
}
