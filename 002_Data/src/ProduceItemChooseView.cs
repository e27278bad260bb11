/*
 * A tooltip that pairs the recipe dialog with the workbench. A recipe dropped in the dialog starts
 * production in the workbench. Each successful start refreshes the avatar's workload label. In the
 * tutorial it also completes a step, locks the UI and closes the view. Closing ends any drag in
 * progress before the base close, then raises OnClose.
 */
using UnityEngine;
using Model;
using System.Collections.Generic;

public class ProduceItemChooseView : ToolTipUI
{
    [SerializeField]
    ProduceItemChooseDialog produceDialog;

    [SerializeField]
    ProduceItemWorkbench produceWorkbench;

    public System.Action OnClose;

    public void Initialize(UtilityFacilityBase facility
        , List<MstItemRecipe> mstItemRecipes
        , AvatarModel avatar
        , List<FacilitySlot> slots)
    {
        Initialize(facility.transform, facility.ToolTipPosition());
        IsPermittedCloseWhenUIOpen = false;

        produceDialog.Initialize(avatar, mstItemRecipes);
        // Workbench timers are drawn one depth above this tooltip's base depth so they render over
        // it.
        produceWorkbench.Initialize(avatar, slots, BaseDepth + 1);
        
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial){
            // Only in the tutorial does pressing a recipe also point an indicator at the first
            // workbench slot.
            produceDialog.onItemPress = produceWorkbench.CreateIndicator;
        }

        produceDialog.OnUtilize = (recipe) => {
            produceWorkbench.StartProduce(recipe);
        };
        produceWorkbench.OnUtilize = ()=>{
			produceDialog.UpdateAvatarPhysicalLabel();
            AdvanceTutorialStep();
        };
        
        CalcBounds();
    }

    public override void Close(bool animation)
    {
        // Ending the drag first means no entry is left mid-drag once the view is gone.
        produceDialog.StopDraging();
        base.Close(animation);
        if(OnClose != null)
            OnClose();
    }
    
    protected override void WillDisappear ()
    {
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial){
            Tutorial.IndicatorFactory.RemoveTo(1);
        }
        base.WillDisappear ();
    }
    
    void AdvanceTutorialStep(){
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
            SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
            Close();
        }
    }
}
