/*
 * Fills one row of the trade ship's voyage result list, either as a fixed lost-container message
 * or as a before/after pair of numbers. Each initializer first calls CommonInitialize from the
 * base class, which sets resultType and isTextType, and then rejects a type that belongs to the
 * other initializer.
 */
using System;

/// <summary>
/// 交易船の航海結果リストの要素
/// </summary>
public class TradeCompleteResultElement : TradeEventResultElementBase
{
	/// <summary>
	/// テキストタイプの初期化、コンテナの場合
	/// </summary>
	public void InitializeForContainerText()
	{
		CommonInitialize(ResultType.ContainerText);
		// The check runs after CommonInitialize, so it compares the stored resultType rather than
		// the argument.
		if (resultType != ResultType.ContainerText)
		{
			throw new Exception("shoud use another Initialize");
		}
		textLabel.text = Localization.Get("TradeShip.VoyageEvent.Result.LostContainer");
	}

	/// <summary>
	/// ステータス変更、修理の場合の初期化
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <param name="before">変化前</param>
	/// <param name="after">変化後</param>
	public void InitializeForDiff(ResultType type, int before, int after)
	{
		CommonInitialize(type);

		if (isTextType)
		{
			throw new Exception("shoud use another Initialize");
		}
		// Fuel values are formatted by TradeDecorator.StatusFuel, and all other types are written
		// as plain integers. In both cases diffLabel shows the after value and currentLabel shows
		// the before value.
		if (type == ResultType.Fuel)
		{
			diffLabel.text = TradeDecorator.StatusFuel(after);
			currentLabel.text = TradeDecorator.StatusFuel(before);
		}
		else
		{
			diffLabel.text = after.ToString();
			currentLabel.text = before.ToString();
		}
	}
}
