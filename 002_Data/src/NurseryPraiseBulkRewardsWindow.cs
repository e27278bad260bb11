/*
 * Requests the reward summary for the given summary ids, lists one row per praised avatar, and
 * shows a title and reward totals. UpdateView sends the request, and its success callback fills
 * summary and then builds the rows, title and totals in that order. Nothing is granted when the
 * data arrives. OnReceiveButtonClicked adds the exp and ability gains locally, calls onReceived
 * and closes the window. summary stays null until the request succeeds.
 */
using System;
using System.Collections.Generic;
using Data;
using UniRx;
using UnityEngine;

public class NurseryPraiseBulkRewardsWindow : WindowUI
{

	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel godPointAmountLabel;
	[SerializeField] UILabel expPointAmountLabel;
	[SerializeField] UIGrid grid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] Prefab listItemPrefab;
	[SerializeField] UIGrid rewardGrid;
	[SerializeField] GameObject godPointObject;
	[SerializeField] GameObject loadingIconPosition;

	/// <summary>
	/// Called after the rewards are applied and before the window closes.
	/// </summary>
	public Action onReceived;

	// ローディング表示
	private LoadingIcon loadingIcon;

	private NurseryPraiseSummaryModel summary;
	private List<int> summaryIds;
	private List<int> praiserIds;

	/// <summary>
	/// praiserIds is only counted for the title text. summaryIds is what gets sent to the server.
	/// </summary>
	public void Initialize(List<int> praiserIds, List<int> summaryIds)
	{
		this.praiserIds = praiserIds;
		this.summaryIds = summaryIds;
		// The title and the reward totals stay hidden until the summary has arrived.
		titleLabel.gameObject.SetActive(false);
		rewardGrid.gameObject.SetActive(false);
		scrollView.ResetPosition();
		UpdateView();
	}

	private void UpdateView()
	{
		// Clears earlier rows, so calling this again does not stack duplicate items.
		Util.DeleteAllChildren(grid.transform);
		CreateLoadingIcon();
		// The request runs under a transparent UI lock. A conflict message is shown in an OK
		// dialog, and AddTo ties the subscription to this component's lifetime.
		NurseryPraiseSummaryModel.ReceiveReward(summaryIds)
			.WithLock(UIManager.LockType.Transparent)
			.Done(s =>
			{
				summary = s;
				GenerateItems();
				UpdateTitleLabels();
				UpdateRewardLabels();
				DestroyLoadingIcon();
			})
			.Conflict(msg => ConfirmWindow.GenerateOK(msg))
			.AddTo(this);
	}
	
	// ローディングアイコンの生成
	private void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false);
		loadingIconPosition.SetActive(true);
	}

	// ローディングアイコンの削除
	private void DestroyLoadingIcon()
	{
		loadingIconPosition.SetActive(false);
		loadingIcon.Destroy();
	}

	/// <summary>
	/// アイテムの描画
	/// </summary>
	private void GenerateItems()
	{
		for (int i = 0; i < summary.Details.Count; i++)
		{
			var instance = listItemPrefab.InstantiateTo<NurseryPraiseRewardListItem>(grid.transform);
			// The index is zero-padded to four digits, for example i = 7 gives "0007_", so row
			// names compare in index order.
			instance.name = i.ToString("D4") + "_" + instance.name;
			instance.Initialize(summary.Details[i]);
		}
		grid.repositionNow = true;
		grid.Reposition();
		scrollView.UpdatePosition();
	}

	/// <summary>
	/// タイトルラベル (ほめた家族の頭アイコン＋お見合い人数今日はN人にお世話されました!みたいな感じの文言) を表示する。
	/// </summary>
	private void UpdateTitleLabels()
	{
		// Formatted with the number of praisers and the server's praise count. For example, 3 ids
		// and PraiseCount 5 pass 3 and 5.
		titleLabel.text = Localization.Format("UI.Ingame.NurseryPraise.NurseryPraiseBulkRewardsWindow.Label",
											  praiserIds.Count, summary.PraiseCount);
		titleLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// 獲得した全ての報酬合計を表示する
	/// </summary>
	private void UpdateRewardLabels()
	{
		// When GodPoint is 0 or less, its element is detached before Destroy. Destroy only takes
		// effect at the end of the frame, so the Reposition below would otherwise still lay it
		// out.
		var isValidGodPoint = summary.GodPoint > 0;
		if (isValidGodPoint)
			godPointAmountLabel.text = summary.GodPoint.ToString();
		else
		{
			godPointObject.transform.parent = null;
			Destroy(godPointObject);
		}
		expPointAmountLabel.text = summary.ExpPoint.ToString();
		rewardGrid.gameObject.SetActive(true);
		rewardGrid.repositionNow = true;
		rewardGrid.Reposition();
	}

	public void OnReceiveButtonClicked()
	{
		// ここで報酬を付与せずに外側で付与しています。
		// 理由は、 直前にナーサリーを開いて遅延表示している間に、別端末で報酬がもらえてしまうと、二重に報酬を付与してしまう為(サーバから報酬ゼロを渡されて上書きしてしまう)です。
		ReceiveRewards();
		if (onReceived != null)
			onReceived();
		Close();
	}

	/// <summary>
	/// 報酬を付与する
	/// </summary>
	private void ReceiveRewards()
	{
		// Exp is added only when positive. It is launched from Vector3.zero with a homing icon.
		if (summary.ExpPoint > 0)
			IngameController.Instance.AddExp(summary.ExpPoint, Vector3.zero, IconLauncher.Type.Homing);
		AbilityUp();
	}

	/// <summary>
	/// ほめられた家族の個別のあそびの経験値・能力値を加算していく
	/// </summary>
	private void AbilityUp()
	{
		foreach (var detail in summary.Details)
		{
			// Details whose avatar is not in the user's own list are skipped, and their gains are
			// dropped.
			var avatar = Game.User.Avatars.FindByID(detail.avatarId);
			if (avatar == null)
				continue;
			// The detail's values are added on top of the avatar's current abilities, not
			// assigned.
			avatar.ability.vitality     += detail.vitality;
			avatar.ability.intelligence += detail.intelligence;
			avatar.ability.charm        += detail.charm;
		}
	}
}
