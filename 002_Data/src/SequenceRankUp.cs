/*
 * Plays the rank-up cut-in from oldRank to newRank. Then, only on the first run on this device, it
 * sets and saves a PlayerPrefs flag and queues the trade-unlock tutorial if that tutorial reports
 * it should show.
 */
using System.Collections;
using UnityEngine;

public class SequenceRankUp : SequenceBase
{
    const string tradeTutorialKey = "Beldatra/littlebigfamily/ShowedTradeTutorial";

    int oldRank;
    int newRank;

    
    public void SetParameters(int oldRank, int newRank)
    {
        this.oldRank = oldRank;
        this.newRank = newRank;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return PlayRankUpCutin();
        
        // Only a stored value of 1 counts as shown; the default 0 or any other value lets the rest
        // run.
        var isShowedTutorial = PlayerPrefs.GetInt(tradeTutorialKey, 0) == 1;
        if (isShowedTutorial)
        {
            yield break;
        }
        
        // The flag is saved before ShouldShow is checked, so if ShouldShow is false on this first
        // run, later rank-ups never queue the tutorial.
        PlayerPrefs.SetInt(tradeTutorialKey, 1);
        PlayerPrefs.Save();
        
        if (SequenceTradeUnlockTutorial.ShouldShow)
        {
            SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeUnlockTutorial>();
        }
    }


    IEnumerator PlayRankUpCutin()
    {
        bool finish = false;
        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinRankUpWindow>("CutinRankUp");
        cutin.Initialize(oldRank, newRank);
        cutin.onFinish = () => { finish = true; };

        while (!finish) { yield return null; }
    }
}
