/*
 * Draws one unreceived praise summary as a row: avatar icon, sender nickname, praise count, god
 * point and experience point rewards, and expiry time. The parent assigns onGotoOtherButtonClicked
 * after Initialize, and the other-house button reports the summary's user id through it.
 */
using System;
using UnityEngine;

public class NurseryPraiseUnreceivedListItem : MonoBehaviour
{
	[SerializeField] UILabel userNameLabel;
	[SerializeField] UILabel praiseCountLabel;
	[SerializeField] UILabel godPointAmountLabel;
	[SerializeField] UILabel expPointAmountLabel;
	[SerializeField] UILabel timeLimitLabel;
	[SerializeField] UIGrid rewardGrid;
	[SerializeField] GameObject godPointObject;
	[SerializeField] AvatarIconView iconView;

	NurseryPraiseSummaryModel summary;

	public Action<int> onGotoOtherButtonClicked;


	public void Initialize (NurseryPraiseSummaryModel summary)
	{
		this.summary = summary;
		UpdateView();
	}

	void UpdateView()
	{
		UpdateAvatarIconView();
		userNameLabel.text = Localization.Format("User.FamilyName", summary.UserNickname);
		praiseCountLabel.text = Localization.Format("NurseryPraiseUnreceivedListItem.PraiseCount.Text", summary.PraiseCount);
		UpdateRewardLabels();
		// The expiry is shown as month/day hour:minutes, without leading zeros on the month, day
		// or hour.
		timeLimitLabel.text = summary.ExpiresAt.ToString("M/d H:mm");
	}

	void UpdateAvatarIconView()
	{
		iconView.Model = summary.HeadAvatar;
	}
	
	void UpdateRewardLabels()
	{
		var haveGodPoint = summary.GodPoint > 0;

		if (haveGodPoint) {
			godPointAmountLabel.text = summary.GodPoint.ToString();
		} else {
			// The god point entry is detached so that the Reposition below skips it, because
			// Destroy only completes at the end of the frame.
			godPointObject.transform.parent = null;
			Destroy(godPointObject);
		}
		expPointAmountLabel.text = summary.ExpPoint.ToString();

		rewardGrid.repositionNow = true;
		rewardGrid.Reposition();
	}
	

	public void OnOtherHouseButtonClicked()
	{
		if (onGotoOtherButtonClicked != null) {
			onGotoOtherButtonClicked(summary.UserId);
		}
	}

	void OnGotoOther(int id)
	{
		if (onGotoOtherButtonClicked != null) {
			onGotoOtherButtonClicked(id);
		}
	}
}
