/*
 * Shows the special mission button only when the user's sub-status allows it, and opens the social
 * mission window on click.
 */
using UnityEngine;

public class SocialMissionWidget : MonoBehaviour
{
	[SerializeField] private GameObject specialMissionButton;

	public void Initialize()
	{
		specialMissionButton.SetActive(Game.User.subStatus.AppearSocialMission);
	}

	public void OnClickMissionButton()
	{
		SingletonBehaviour<UIManager>.Instance.PresentUI<SocialMissionWindow>();
	}
}
