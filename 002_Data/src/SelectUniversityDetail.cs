/*
 * Shows the detail panel for one university chosen for one avatar. Callers store data with
 * SetMessage, SetAvatar and SetUniversity, then call UpdateView. UpdateView swaps to the message
 * view unless both the university and the avatar are set. Otherwise it fills the name, pass rate,
 * fee and entry count, then hands both to the embedded universityDetail.
 */
using UnityEngine;

public class SelectUniversityDetail : MonoBehaviour
{
	[SerializeField]
	UILabel messageLabel;

	[SerializeField]
	GameObject messageView;

	[SerializeField]
	GameObject activeView;

	[SerializeField]
	UILabel universityNameLabel;

	[SerializeField]
	UILabel passRateLabel;

	[SerializeField]
	UILabel entryCountLabel;

	[SerializeField]
	UILabel examinationFeeLabel;

	[SerializeField]
	UniversityDetail universityDetail;

	Model.MstUniversity mstUniversity;
	UniversityModel university;
	AvatarModel avatar;

	void UpdateMstLabel ()
	{
		this.universityNameLabel.text = mstUniversity.FullName;
		// A locked university and one the user has not activated both hide the pass rate and fee
		// behind "--"; the name is shown either way.
		if (mstUniversity.IsLocked() || Game.User.IsActivateUniversity(mstUniversity) == false) {
			this.passRateLabel.text = "--";
			this.examinationFeeLabel.text = "--";
		} else {
			this.passRateLabel.text = Localization.Format ("SelectUniversityView.PassPercentage", mstUniversity.PassRate);
			this.examinationFeeLabel.text = mstUniversity.EntryMoney.ToString ();
		}
	}

	void UpdateEntryCount ()
	{
		// The entry count also needs the user's university record, which SetUniversity lets the
		// caller omit; without it the label shows "--".
		if (university == null || mstUniversity.IsLocked() || Game.User.IsActivateUniversity(mstUniversity) == false) {
			this.entryCountLabel.text = "--";
		} else {
			this.entryCountLabel.text = university.entryCount.ToString ();
		}
	}

	void EnableView (bool enable)
	{
		activeView.SetActive (enable);
		messageView.SetActive (!enable);
	}

	public void SetMessage (string message)
	{
		messageLabel.text = message;
	}

	public void SetAvatar (AvatarModel avatar)
	{
		this.avatar = avatar;
	}

	public void SetUniversity (Model.MstUniversity mstUniversity, UniversityModel university = null)
	{
		this.mstUniversity = mstUniversity;
		this.university = university;
	}

	public void UpdateView ()
	{
		if (mstUniversity == null || avatar == null) {
			EnableView (false);
			return;
		}
		EnableView (true);
		UpdateMstLabel ();
		UpdateEntryCount ();
		universityDetail.UpdateDetail (mstUniversity, avatar);
	}
}
