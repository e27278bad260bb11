/*
 * Shows the rewards for one praise summary. Initialize hides the title and the reward grid, then
 * requests the full summary by id under a transparent UI lock. On success it builds one row per
 * detail, shows the title, fills the god point and experience point labels and removes the loading
 * icon. On a conflict it shows an OK dialog instead. The other-house button passes the summary's
 * user id to onOtherHouseButtonClicked.
 */
using System;
using UniRx;
using UnityEngine;

public class NurseryPraiseUniqueRewardWindow : WindowUI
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
	[SerializeField] GameObject titleLabelArea;

	/// <summary>
	/// Receives the summary's UserId when the other-house button is pressed; if it is null, the
	/// press does nothing.
	/// </summary>
	public Action<int> onOtherHouseButtonClicked;

	LoadingIcon loadingIcon;
	NurseryPraiseSummaryModel summary;


	public void Initialize (NurseryPraiseSummaryModel summary)
	{
		this.summary = summary;
		titleLabelArea.SetActive(false);
		rewardGrid.gameObject.SetActive(false);
		scrollView.ResetPosition();
		UpdateView();
	}


	void UpdateView()
	{
		UpdateHeader();
		UpdateContents();
	}

	void UpdateHeader()
	{
		// The header is drawn from the summary passed to Initialize, not the fetched one, so it is
		// filled before the request returns.
		titleLabel.text = Localization.Format("UI.Ingame.NurseryPraise.NurseryPraiseUniqueRewardWindow.Label", summary.UserNickname, summary.PraiseCount);
	}

	void UpdateContents()
	{
		// Rows from an earlier load are removed before fetching, so reopening the window does not
		// stack duplicate rows.
		grid.transform.DeleteAllChildren();
		CreateLoadingIcon();
		NurseryPraiseSummaryModel.Show(this.summary.Id)
			.WithLock(UIManager.LockType.Transparent)
			.Done(s => {
					GenerateItems(s);
					titleLabelArea.SetActive(true);
					UpdateRewardLabels(s);
					DestroyLoadingIcon();
				})
			.Conflict(msg => ConfirmWindow.GenerateOK(msg))
			.AddTo(this);
	}

	void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false, LoadingIcon.Type.Default);
		loadingIconPosition.SetActive(true);
	}

	void DestroyLoadingIcon()
	{
		loadingIconPosition.SetActive(false);
		loadingIcon.Destroy();
	}

	void GenerateItems(NurseryPraiseSummaryModel summary)
	{
		for (int i = 0; i < summary.Details.Count; i++) {
			var item = listItemPrefab.InstantiateTo<NurseryPraiseRewardListItem>(grid.transform);
			// Prefixes each row's name with its zero-padded index, so row 7 is named 0007_
			// followed by the prefab's name.
			item.name = i.ToString("D4") + "_" + item.name;
			item.Initialize(summary.Details[i]);
		}

		grid.repositionNow = true;
		grid.Reposition();
		scrollView.UpdatePosition();
	}

	void UpdateRewardLabels(NurseryPraiseSummaryModel summary)
	{
		var haveGodPoint = summary.GodPoint > 0;

		if (haveGodPoint) {
			godPointAmountLabel.text = summary.GodPoint.ToString();
		} else {
			// The god point entry is detached before Destroy because Destroy only takes effect at
			// the end of the frame. Reposition below then lays out the grid without it.
			godPointObject.transform.parent = null;
			Destroy(godPointObject);
		}
		expPointAmountLabel.text = summary.ExpPoint.ToString();

		rewardGrid.gameObject.SetActive(true);
		rewardGrid.repositionNow = true;
		rewardGrid.Reposition();
	}


	/// <summary>
	/// ボタン
	/// </summary>
	public void OnOkButtonClicked()
	{
		Close();
	}

	public void OnOtherHouseButtonClicked()
	{
		if (onOtherHouseButtonClicked != null) {
			onOtherHouseButtonClicked(summary.UserId);
		}
	}
}
