/*
 * Shows the battle log for one voyage event. While the histories load, the log is cleared and a
 * loading icon is shown. When they arrive, the text is built and the icon removed. Each history
 * entry becomes one or more localized lines, chosen by action category and wrapped in
 * [rrggbb]...[-] color tags picked by TextColorType. A blank line separates turns, and a success
 * or failure line closes the log.
 */
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class TradeVoyageBattleHistoryWindow : WindowUI {

  [SerializeField] UIScrollView scrollView;
  [SerializeField] UILabel logLabel;
  [SerializeField] GameObject loadingIconRoot;

  TradeShipModel tradeShip;
  TradeShipVoyageEventModel voyageEvent;

  public void Initialize(TradeShipVoyageEventModel voyageEvent) {
    this.tradeShip = Game.User.TradeShip;
    this.voyageEvent = voyageEvent;

    // Clearing first keeps an earlier event's log from showing while the request is pending.
    logLabel.text = string.Empty;
    scrollView.ResetPosition();

    // The icon is created under loadingIconRoot. Deleting that root's children in the Done
    // callback removes it.
    LoadingIcon.InstantiateTo(loadingIconRoot, false, LoadingIcon.Type.Default);
    TradeManager.VoyageController
      .ReceiveBattleHistories(voyageEvent.Id)
      .Done(h => {
        logLabel.text = BuildArrangedTexts(h);

        scrollView.ResetPosition();
        Util.DeleteAllChildren(loadingIconRoot.transform);
      })
      .AddTo(this);
  }

  /// <summary>
  /// Names the acting side. MyShip gives the player's ship name and EnemyShip gives the event name.
  /// Any other color type throws NotSupportedException.
  /// </summary>
  string ToShipName(TradeShipVoyageBattleHistoryModel history) {
    switch (history.TextColorType) {
    case BattleHistoryColorType.MyShip:
      return tradeShip.Name;

    case BattleHistoryColorType.EnemyShip:
      return voyageEvent.EventName;

    default:
      throw new NotSupportedException(history.TextColorType.ToString());
    }
  }

  /// <summary>
  /// Names the side being acted on, the mirror of ToShipName, and it throws on the same unsupported
  /// types.
  /// </summary>
  string ToTargetShipName(TradeShipVoyageBattleHistoryModel history) {
    switch (history.TextColorType) {
    case BattleHistoryColorType.MyShip:
      return voyageEvent.EventName;

    case BattleHistoryColorType.EnemyShip:
      return tradeShip.Name;

    default:
      throw new NotSupportedException(history.TextColorType.ToString());
    }
  }

  string BuildArrangedTexts(List<TradeShipVoyageBattleHistoryModel> histories) {
    // Starting at 1 means turn-1 entries get no leading blank line. For turns 1, 1, 2 a single
    // blank line goes before the first turn-2 entry. Any change in turn inserts one, whatever its
    // direction.
    var cachedTurn = 1;
    var builder = new StringBuilder();

    histories.ForEach(history => {
      if (cachedTurn != history.Turn) {
        builder.AppendLine(string.Empty);
        cachedTurn = history.Turn;
      }

      BuildArrangedText(builder, history);
    });

    string result = null;
    // The closing line always uses the default color. Success names the event and failure names
    // the player's ship.
    if (voyageEvent.IsSuccess) {
      result = Localization.Format("TradeShip.BattleHistory.Result.Success", voyageEvent.EventName);
      result = DefaultTag(result);
    }
    else {
      result = Localization.Format("TradeShip.BattleHistory.Result.Fail", tradeShip.Name);
      result = DefaultTag(result);
    }
    builder.AppendLine(result);

    return builder.ToString();
  }

  void BuildArrangedText(StringBuilder builder, TradeShipVoyageBattleHistoryModel history) {
    // An unknown category throws, and the exception leaves BuildArrangedTexts, so no log text is
    // set.
    switch (history.ActionCategory) {
    case BattleHistoryActionCategory.TurnDetail:
      BuildArrangedTextForTurnDetail(builder, history);
      break;

    case BattleHistoryActionCategory.ShipRecover:
      BuildArrangedTextForShipRecover(builder, history);
      break;

    case BattleHistoryActionCategory.NormalAttack:
      BuildArrangedTextForNormalAttack(builder, history);
      break;

    default:
      throw new System.ArgumentOutOfRangeException("BattleHistoryActionCategory :" + (int)history.ActionCategory);
    }
  }

  // ターン詳細
  void BuildArrangedTextForTurnDetail(StringBuilder builder, TradeShipVoyageBattleHistoryModel history) {
    // One line with the turn number and both sides' names and durability values.
    var result = Localization.Format("TradeShip.BattleHistory.TurnDetail",
      history.Turn,
      tradeShip.Name,
      history.MyshipDurability,
      voyageEvent.EventName,
      history.EnemyDurability);

    result = AppendColor(result, history);

    builder.AppendLine(result);
  }

  // 耐久力回復
  void BuildArrangedTextForShipRecover(StringBuilder builder, TradeShipVoyageBattleHistoryModel history) {
    var result = Localization.Format("TradeShip.BattleHistory.ShipRecover", history.ActionAvatarName);
    result = AppendColor(result, history);
    builder.AppendLine(result);

    // The effect line appears only when the recovery had an effect, and it names the acting side's
    // ship.
    if (history.IsEffective) {
      var effectResult = Localization.Format("TradeShip.BattleHistory.ShipRecover.Effect", ToShipName(history), history.EffectiveValue);
      effectResult = AppendColor(effectResult, history);
      builder.AppendLine(effectResult);
    }
  }

  // 攻撃アクション
  void BuildArrangedTextForNormalAttack(StringBuilder builder, TradeShipVoyageBattleHistoryModel history) {
    var result = Localization.Format("TradeShip.BattleHistory.NormalAttack", history.ActionAvatarName);
    result = AppendColor(result, history);
    builder.AppendLine(result);

    // The optional lines below follow the attack line in a fixed order, and each is added
    // independently of the others.
    var effectResult = default(string);

    if (history.IsSupport) {
      effectResult = Localization.Format("TradeShip.BattleHistory.Attack.Support", history.SupportAvatarName, history.ActionAvatarName);
      effectResult = AppendColor(effectResult, history);
      builder.AppendLine(effectResult);
    }

    if (history.IsCritical) {
      effectResult = Localization.Format("TradeShip.BattleHistory.Attack.Critical", history.ActionAvatarName);
      effectResult = AppendColor(effectResult, history);
      builder.AppendLine(effectResult);
    }

    if (history.HasWeapon) {
      AlrezoAssert.NotImplemented("未実装");
      effectResult = Localization.Format("TradeShip.BattleHistory.Attack.BrokenGun", history.ActionAvatarName);
      effectResult = AppendColor(effectResult, history);
      builder.AppendLine(effectResult);
    }

    // The damage line names the opposing ship through ToTargetShipName.
    if (history.IsEffective) {
      effectResult = Localization.Format("TradeShip.BattleHistory.Attack.Effect",
        ToTargetShipName(history),
        history.EffectiveValue);
      effectResult = AppendColor(effectResult, history);
      builder.AppendLine(effectResult);
    }
  }

  /// <summary>
  /// Default, MyShip and EnemyShip each map to their own color tag. Any other value throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  static string AppendColor(string text, TradeShipVoyageBattleHistoryModel history) {
    switch (history.TextColorType) {
    case BattleHistoryColorType.Default:
      text = DefaultTag(text);
      break;

    case BattleHistoryColorType.MyShip:
      text = OwnTag(text);
      break;

    case BattleHistoryColorType.EnemyShip:
      text = EnemyTag(text);
      break;

    default:
      throw new System.ArgumentOutOfRangeException("BattleHistoryColorType :" + (int)history.TextColorType);
    }

    return text;
  }

  /// <summary>
  /// Example: DefaultTag("Hit") returns "[44330a]Hit[-]". The closing "[-]" ends the color.
  /// </summary>
  static string DefaultTag(string str) {
    return "[44330a]" + str + "[-]";
  }

  /// <summary>
  /// Unlike DefaultTag, this tag and EnemyTag are public.
  /// </summary>
  public static string OwnTag(string str) {
    return "[109496]" + str + "[-]";
  }

  public static string EnemyTag(string str) {
    return "[c30000]" + str + "[-]";
  }
}
