/*
 * Sets the star, background and name sprites of a rank icon from the rank's level, using a
 * separate MstRank path helper for each sprite.
 */
using UnityEngine;

/// <summary>
/// 昇段位演出で使うIcon
/// </summary>
public class RankIcon : MonoBehaviour
{
  [SerializeField]
  private UISprite starSprite;      // スター

  [SerializeField]
  private UISprite bgSprite;        // 背景

  [SerializeField]
  private UISprite nameSprite;      // 名前

  /// <summary>
  /// 各アイコンの初期化をする
  /// </summary>
  public void Initialize(Model.MstRank mstRank)
  {
    // アチーブ画像に沿ってSprite画像の変更
    starSprite.spriteName = Model.MstRank.GetRankStarIconPath(mstRank.Level);
    bgSprite.spriteName = Model.MstRank.GetRankBgIconPath(mstRank.Level);
    nameSprite.spriteName = Model.MstRank.GetRankIconPath(mstRank.Level);
  }
}
