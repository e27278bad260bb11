/*
 * Fills a report window with one avatar's university result: grade background and pose, university
 * name, result order, enrolled count, point changes and grade text. Initialize stores the avatar
 * that PlayOpenSound reads later, so it must run before the window plays its open sound. That
 * sound is topOpenSe for a top degree and the inherited openSe otherwise.
 */
using UnityEngine;
using UniRx;
using Model;

public class UniversityReportWindow : WindowUI
{
	[SerializeField]
	string topOpenSe;     // 最高評価獲得時の開く音

	[SerializeField]
	UIAvatarView avatarView;

	[SerializeField]
	UIAvatarNameView nameView;

	[SerializeField]
	UILabel universityNameLabel;

	[SerializeField]
	UILabel resultOrderLabel;

	[SerializeField]
	UILabel studentCountLabel;

	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UILabel vitalityLabel;

	[SerializeField]
	UILabel intelligenceLabel;

	[SerializeField]
	UILabel charmLabel;

	[SerializeField]
	UILabel gradeLabel;

	[SerializeField]
	GameObject excellentBg;

	[SerializeField]
	GameObject goodBg;

	[SerializeField]
	GameObject satisfactoryBg;

	[SerializeField]
	GameObject topDecoration;

	AvatarModel avatar = null;

	public void Initialize(UniversityReportModel report, AvatarModel avatar, UniversityModel university)
	{
		this.avatar = avatar;
		// Excellent and Good use a happy pose, while Satisfactory and Passing use idle, and
		// Passing turns all three backgrounds off. A grade outside these four cases changes
		// neither the backgrounds nor the avatar view.
		switch (report.grade) {

		case UniversityReportModel.Grade.Excellent:
			excellentBg.SetActive (true);
			goodBg.SetActive (false);
			satisfactoryBg.SetActive (false);
			this.avatarView.Load (avatar, null);
			this.avatarView.AnimationRequest = AnimationRequest.Avatar.Happy ();
			break;

		case UniversityReportModel.Grade.Good:
			excellentBg.SetActive (false);
			goodBg.SetActive (true);
			satisfactoryBg.SetActive (false);
			this.avatarView.Load (avatar, null);
			this.avatarView.AnimationRequest = AnimationRequest.Avatar.Happy ();
			break;

		case UniversityReportModel.Grade.Satisfactory:
			excellentBg.SetActive (false);
			goodBg.SetActive (false);
			satisfactoryBg.SetActive (true);
			this.avatarView.Load (avatar, null);
			this.avatarView.AnimationRequest = AnimationRequest.Avatar.Idle ();
			break;

		case UniversityReportModel.Grade.Passing:
			excellentBg.SetActive (false);
			goodBg.SetActive (false);
			satisfactoryBg.SetActive (false);
			this.avatarView.Load (avatar, null);
			this.avatarView.AnimationRequest = AnimationRequest.Avatar.Idle ();
			break;
		}

		nameView.Initialize(avatar);

		this.universityNameLabel.text = university.MstUniversity.FullName;
		this.resultOrderLabel.text = Localization.Format ("UniversityReportWindow.ResultOrder", avatar.universityDegree.rank);
		this.studentCountLabel.text = Localization.Format ("UniversityReportWindow.EnrollCount", university.enrolledCount);
		// The "+0" format puts a plus sign before positive values, so 12 shows as +12.
		this.rankLabel.text = report.rankPoint.ToString ("+0");
		// This is a two-section format: 3 shows as +3 and -2 as -2. Zero takes the first section,
		// so 0 shows as +0.
		this.vitalityLabel.text = report.ChangeOfVaitality.ToString ("+0;-0");
		this.intelligenceLabel.text = report.ChangeOfIntelligence.ToString ("+0;-0");
		this.charmLabel.text = report.ChangeOfCharm.ToString ("+0;-0");
		this.gradeLabel.text = UniversityDecorator.GradeToString (report.grade);

		// The decoration follows the same top-degree flag that PlayOpenSound uses to pick the
		// sound.
		topDecoration.SetActive (avatar.universityDegree.IsTop);
	}

	protected override void PlayOpenSound()
	{
		var se = avatar.universityDegree.IsTop ? topOpenSe : openSe;
		SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate(se, 1f, 1f);
	}
}
