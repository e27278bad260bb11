/*
 * Plays the ship grade-up scene. Input is locked, then after one second the camera follows the
 * ship's pivot for one more second. The camera then returns to normal and input is unlocked. Last,
 * the grade-up effect is created at the pivot and moved under the harbor.
 */
using System.Collections;
using UnityEngine;

public class SequenceShipGradeUp : SequenceBase
{
    TradeShipHarbor harvor;
    TradeShipFieldObject fieldShip;


    public void SetParameters(TradeShipHarbor harvor, TradeShipFieldObject fieldShip)
    {
        this.harvor = harvor;
        this.fieldShip = fieldShip;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return Play();
    }
    
    
    IEnumerator Play()
    {
        IngameController.Instance.LockInput();
        yield return new WaitForSeconds(1f);
        
        SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(fieldShip.PivotCenter, 100);
        yield return new WaitForSeconds(1f);
        
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera();
        IngameController.Instance.UnlockInput();
        
        var go = Util.InstantiateTo(fieldShip.PivotCenter.gameObject, SharedPrefab.Find("EffectBokanGradeUp"));
        // The effect is created under the ship's pivot and then reparented to the harbor.
        go.transform.SetParent(harvor.transform);
    }
}
