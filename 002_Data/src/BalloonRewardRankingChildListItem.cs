/*
 * A ranking reward entry that, after base setup, sends its handler's tap, long press, release and
 * drag to the base class callbacks.
 */
using UnityEngine;


/// <summary>
/// バルーンガチャの報酬仕分け画面のランキング別の子リストアイテムクラス
/// </summary>
public class BalloonRewardRankingChildListItem : BalloonRewardItemBase
{

    [SerializeField]
    private EvtRewardItemHandler itemHandler;


    public override void Initialize(EvtBalloonReward reward)
    {
        base.Initialize(reward);

        itemHandler.onTap       = base.OnSelfClick;
        itemHandler.onLongPress = base.OnSelfLongPress;
        itemHandler.onPressUp   = base.OnSelfPressUp;
        itemHandler.onDrag      = base.OnSelfDrag;


    }



  }
