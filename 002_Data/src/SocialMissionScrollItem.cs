using UnityEngine;
using ZaldeTia;

public class SocialMissionScrollItem : BaseUI
{
	[SerializeField] UILabel missionNumLabel;
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel rewardAmountLabel;
	[SerializeField] UILabel buttonLabel;
	[SerializeField] GameObject button;
	[SerializeField] GameObject completedView;
	private int mstMissionId;
	private string url;

	/// <summary>
	/// Initialize the specified UI.
	/// </summary>
	/// <param name="mission">Mission.</param>
	/// <param name="isCompleted">If set to <c>true</c> is completed.</param>
	public void Initialize(Model.MstSocialMission mission, bool isCompleted)
	{
		// The mission number label is formatted from the mission Id.
		missionNumLabel.text = string.Format(Localization.Get("UI.Ingame.SocialMission.SocialMissionScrollItem.MissionNumber"), mission.Id);
		titleLabel.text = mission.Title;
		descriptionLabel.text = mission.Description;
		rewardAmountLabel.text = mission.RewardAmount.ToString();
		buttonLabel.text = mission.ButtonText;
		mstMissionId = mission.Id;
		url = mission.Url;
		SetCompletedState(isCompleted);
	}

	/// <summary>
	/// Raises the pushed mission button event.
	/// </summary>
	public void OnPushedMissionButton()
	{
		// The mission is marked complete on the server before the link opens; if that fails, the
		// link stays shut.
		var window = ConfirmWindow.GenerateOKCancel(Localization.Get("Common.ComfirmWindow.OpenURL"));
		window.onOK = _ => {
			SocialMissionsApi.Complete(mstMissionId)
			                 .Done(response => Application.OpenURL(url));
		};
	}

	/// <summary>
	/// Sets the state of the completed.
	/// </summary>
	/// <param name="isCompleted">If set to <c>true</c> is completed.</param>
	private void SetCompletedState(bool isCompleted)
	{
		button.gameObject.SetActive(!isCompleted);
		completedView.gameObject.SetActive(isCompleted);
	}
}
