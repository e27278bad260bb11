/*
 * Shows how a locked order slot can be opened: either the rank that unlocks it or a button for
 * paying crystals. Initialize stores the slot number and chooses one of the two layouts from
 * UnlockType, but during the tutorial it sets up neither. The crystal layout creates a diamond
 * button whose OK calls OnExpand, which expands the slot, applies the payment and then reports the
 * new order through onUnlock.
 */
using System;
using Model;
using UnityEngine;
using UniRx;

/// <summary>
/// 注文の開放を視覚化して直感的に理解できるようにしたView。
/// 現在は注文一つを押すと表示するだけのものとして実装されているが、
/// ずっと表示させておくことにも流用できる
/// </summary>
public class OrderItemLockView : MonoBehaviour
{
	[SerializeField]
	private Prefab supplementButtonPrefab;

	[SerializeField]
	private GameObject buttonPos;

	[SerializeField]
	private GameObject rankIcon;

	[SerializeField]
	private UILabel rankLabel;

	private int orderNumber;

	/// <summary>
	/// Invoked with the order returned by the expansion; it may be left null.
	/// </summary>
	public Action<OrderModel> onUnlock;

	/// <summary>
	/// Unlockの開放経緯
	/// </summary>
	public enum UnlockType
	{
		/// <summary>
		/// ランクアップによる開放
		/// </summary>
		Rankup,

		/// <summary>
		/// Crystalで解除。広告含む
		/// </summary>
		Crystal
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="orderNumber"> 対象となるオーダー</param>
	/// <param name="type"> 開放解除方法</param>
	public void Initialize(int orderNumber, UnlockType type)
	{
		this.orderNumber = orderNumber;
		// In the tutorial neither layout is applied, so the objects keep their prefab visibility.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) { return; };
		switch (type) {
			case UnlockType.Rankup:
				InitForRankUnlock();
				break;
			case UnlockType.Crystal:
				InitForCrystalUnlock();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 解除に広告が有効の注文の場合
	/// </summary>
	private void InitForCrystalUnlock()
	{
		buttonPos.SetActive(true);
		rankIcon.SetActive(false);

		GenerateSupplementButton();
	}

	/// <summary>
	/// ランクで解除される注文の場合
	/// </summary>
	private void InitForRankUnlock()
	{
		rankIcon.SetActive(true);
		buttonPos.SetActive(false);

		// A slot with no unlock rank shows a localized "unknown" label instead of a rank name.
		MstRank.Categories? rank = MstRankupActivation.OrderBoardUnlockRank(orderNumber);
		if (rank == null) {
			rankLabel.text = Localization.Get("OrderBoard.Unlock.Unknown");
		} else {
			rankLabel.text = MstRankDecorator.CategoryName(rank.Value);
		}
	}

	/// <summary>
	/// 補填StickerButtonの生成
	/// </summary>
	private void GenerateSupplementButton()
	{
		var button = Util.InstantiateTo<UseDiamondButton>(buttonPos, supplementButtonPrefab);
		// NOTE: カレントの拡張住格の解放金額を値として初期化
		int valueFromManager = 0;
		var expansion = Game.User.Facilities.OrderBoard.NextExpansion;
		if (expansion != null) {
			valueFromManager = expansion.Ingredients[0].Amount;
		}

		button.Initialize(
			valueFromManager,
			Localization.Get("OrderBoard.UseDiamondWindow.ExpandOrder.Message"),
			Localization.Get("OrderBoard.UseDiamondWindow.ExpandOrder.OK"),
			Localization.Get("OrderBoard.UseDiamondWindow.ExpandOrder.Cancel")
		);
		button.okOnClickListener = OnExpand;
	}

	/// <summary>
	/// 注文拡張
	/// </summary>
	///
	/// <param name="crystal">必要なクリスタル。通信開始時にボタンを無効化するのに使用する</param>
	/// <param name="applyMethod">拡張完了時に呼び出す処理</param>
	private void OnExpand(int crystal, Action<int, Vector3> applyMethod)
	{
		// The payment is applied only after the expansion succeeds, before listeners are told
		// about the unlock.
		OrderModel.Expand(orderNumber).Done(delegate(OrderModel model) {
			applyMethod(crystal, Vector3.zero);
			if (onUnlock != null) { onUnlock(model); }
		});
	}
}
