using UnityEngine;

/// <summary>
/// 通常、出港、帰港すべての画面の基盤となるクラス
/// 2016/11/17
/// </summary>
public abstract class TradeVoyageDiaryBaseView : NavigationUI
{

}
