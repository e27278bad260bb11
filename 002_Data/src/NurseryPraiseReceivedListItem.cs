/*
 * Shows one row for a received praise summary: the sender's head avatar icon, nickname, praise
 * count, ability gains and reward amounts. Initialize stores the summary and fills every element
 * at once. The other-house button passes the summary's UserId out through
 * onGotoOtherButtonClicked. The summary-reward button opens a detail window whose own other-house
 * callback is routed to the same delegate.
 */
using System;
using UnityEngine;

public class NurseryPraiseReceivedListItem : MonoBehaviour
{
	[SerializeField] UILabel userNameLabel;
	[SerializeField] UILabel vitalityPointAmountLabel;
	[SerializeField] UILabel intelligencePointAmountLabel;
	[SerializeField] UILabel charmPointAmountLabel;
	[SerializeField] UILabel praiseCountLabel;
	[SerializeField] UILabel godPointAmountLabel;
	[SerializeField] UILabel expPointAmountLabel;
	[SerializeField] UIGrid rewardGrid;
	[SerializeField] GameObject godPointObject;
	[SerializeField] AvatarIconView iconView;

	private NurseryPraiseSummaryModel summary;

	/// <summary>
	/// Set by the owning list and called with a user id from this row or from the detail window it
	/// opens.
	/// </summary>
	public Action<int> onGotoOtherButtonClicked;

	public void Initialize(NurseryPraiseSummaryModel summary)
	{
		this.summary = summary;
		UpdateView();
	}

	private void UpdateView()
	{
		UpdateAvatarIconView();
		userNameLabel.text = Localization.Format("User.FamilyName", summary.UserNickname);
		praiseCountLabel.text = Localization.Format("NurseryPraiseReceivedListItem.PraiseCount.Text", summary.PraiseCount);
		UpdateAvilityLabels();
		UpdateRewardLabels();
	}

	private void UpdateAvatarIconView()
	{
		iconView.Model = summary.HeadAvatar;
	}

	private void UpdateAvilityLabels()
	{
		var vitality     = summary.Vitality;
		var intelligence = summary.Intelligence;
		var charm        = summary.Charm;
		// Each ability value is shown through its own localized format key.
		vitalityPointAmountLabel.text     = Localization.Format("NurseryPraiseReceivedListItem.Vitality.Text", vitality);
		intelligencePointAmountLabel.text = Localization.Format("NurseryPraiseReceivedListItem.Intelligence.Text", intelligence);
		charmPointAmountLabel.text        = Localization.Format("NurseryPraiseReceivedListItem.Charm.Text", charm);
	}

	private void UpdateRewardLabels()
	{
		// When GodPoint is 0 or less, its element is detached before the deferred Destroy, so the
		// Reposition below leaves no gap for it.
		var isValidGodPoint = summary.GodPoint > 0;
		if (isValidGodPoint)
			godPointAmountLabel.text = summary.GodPoint.ToString();
		else
		{
			godPointObject.transform.parent = null;
			Destroy(godPointObject);
		}
		expPointAmountLabel.text = summary.ExpPoint.ToString();
		rewardGrid.repositionNow = true;
		rewardGrid.Reposition();
	}

	public void OnOtherHouseButtonClicked()
	{
		// Nothing happens if no listener is set.
		if (onGotoOtherButtonClicked != null)
			onGotoOtherButtonClicked(summary.UserId);
	}

	public void OnSummaryRewardClicked()
	{
		// WindowManagerを使うとアタッチに失敗する...
		var nurseryPraiseUniqueRewardWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<NurseryPraiseUniqueRewardWindow>();
		// The window is given the same summary as this row, and its other-house clicks are
		// forwarded through OnGotoOther to this row's listener.
		nurseryPraiseUniqueRewardWindow.Initialize(summary);
		nurseryPraiseUniqueRewardWindow.onOtherHouseButtonClicked = OnGotoOther;
	}

	private void OnGotoOther(int id)
	{
		if (onGotoOtherButtonClicked != null)
			onGotoOtherButtonClicked(id);
	}
}
