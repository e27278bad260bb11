/*
 * Handles a level-up. It reports the new level to the analytics helpers, then shows the level-up
 * cut-in with the old and new levels and waits for its finish callback.
 */
using System.Collections;
using UnityEngine;

public class SequenceLevelUp : SequenceBase
{
    private int oldLevel;
    private int newLevel;

    public void SetParameters(int oldLevel, int newLevel)
    {
        this.oldLevel = oldLevel;
        this.newLevel = newLevel;
    }

    protected override IEnumerator Flow()
    {
        SendSdkEvent(newLevel);

        yield return PlayLevelUpCutin();
    }

    private IEnumerator PlayLevelUpCutin()
    {
        bool finish = false;
        CutinLevelUpWindow cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinLevelUpWindow>("CutinLevelUp");
        cutin.Initialize(oldLevel, newLevel);
        cutin.onFinish = () => finish = true;
        while (!finish)
        {
            yield return null;
        }
    }

    private void SendSdkEvent(int newLevel)
    {
        // Only the exact new level is matched. A jump from 4 to 6 sends no LTV event even though
        // level 5 was passed. Level 10 uses its own conversion point, while 5, 9, 20, 30, 40 and
        // 50 share the level-up one.
        switch (newLevel)
        {
            case 5:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
            case 9:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
            case 10:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LV10);
                break;
            case 20:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
            case 30:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
            case 40:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
            case 50:
                SendLtv(newLevel, NativeConfig.FoxPlugin.CVPOINT_ID_LVUP);
                break;
        }

        // These three arrival-level events are sent for every level, whether or not the switch
        // matched it.
        MetapsHelper.TrackEventArrivalLevel(newLevel);
        FaceBookHelper.AppEventArrivalLevel(newLevel);
        AdjustHelper.AppEventArrivalLevel(newLevel);
    }

    private void SendLtv(int newLevel, int foxCvId)
    {
        FoxHelper.SendLtvWithLevel(foxCvId, newLevel);
    }
}
