/// <summary>
/// 交易船のコンテナModel
/// プロダクトとアバターの共通モデル
/// </summary>
public abstract class TradeShipContainerModel
{
}
