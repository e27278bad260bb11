/*
 * Wraps a slot machine view as the window's root UI, locking the window's buttons while a spin
 * plays and unlocking them once the prize is received.
 */
using UnityEngine;
using UniLinq;
using UniRx;

public class SlotMachineWindow : WindowUI {
    private SlotMachineView slotMachineView;

    public void Initialize(SlotMachineModel model) {
        // Only the first Initialize builds and wires the view; later calls ignore the new model.
        if (slotMachineView == null) {
            slotMachineView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SlotMachineView>("SlotMachineView");
            slotMachineView.Initialize(model);
            SetRootUI(slotMachineView);
            slotMachineView.onPlay = () => {
                this.LockButtons();
            };
            slotMachineView.onRecievePrize = () => {
                this.UnlockButtons();
            };
        }
    }
}
