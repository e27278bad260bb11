using System;
using System.Collections.Generic;
using Model;


namespace Model {

  /// <summary>
  /// A limited-time sale; active alone is not enough, the current time must also fall within the
  /// window.
  /// </summary>
  public class AssortmentSale {

    /// <summary> 開始日時 </summary>
    public GameTime startAt;
    /// <summary> 終了日時 </summary>
    public GameTime endAt;
    /// <summary> 使用可能フラグ </summary>
    public bool active;
    /// <summary> 購入済みラインナップ(サーバ側で常に購入済み状態になっているので)</summary>
    public List<String> purchasedProductIds;

    /// <summary>
    /// 開始日時と終了日時の間ならtrue。使用開始後にactiveがfalseになることはなく、ここが対応する形になる。
    /// </summary>
    public bool IsActive {
      get {
        GameTime now = GameTime.Now;
        // Both ends are inclusive.
        return (active && startAt <= now && now <= endAt);
      }
    }

    /// <summary> 残り時間算出 s </summary>
    public int RemainTime {
      // Can go negative after endAt.
      get { return endAt.SubtractSeconds(GameTime.Now); }
    }

    /// <summary> 残り時間文字列 </summary>
    public string RemainingTimeToString()
    {
      return RemainTime.GetHHMMSSTimeText(true);
    }
  }

}
