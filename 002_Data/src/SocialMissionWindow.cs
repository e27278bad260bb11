/*
 * Shows a loading icon at start and requests the completed social missions. On success it removes
 * the icon and builds one scroll item per master social mission, marked completed when its id is
 * in the response, adding each to the grid.
 */
using UnityEngine;
using ZaldeTia;
using Data;

public class SocialMissionWindow : WindowUI
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject loadingIconPos;

	private void Start()
	{
		LoadingIcon.InstantiateTo(loadingIconPos);
		SocialMissionsApi.CompletedMission()
			.Done(response => {
				// Delete loading icon.
				Util.DeleteAllChildren(loadingIconPos.transform);
				OnSuccessCompletedMission(response);
			});

	}

	private void OnSuccessCompletedMission(CompletedSocialMissionResponse completedMission)
	{
		foreach (var mission in Game.Mst.SocialMissions) {
			// UIの作成
			var scrollItem = SingletonBehaviour<UIManager>.Instance.PresentUI<SocialMissionScrollItem>();
			// Completion is a membership test of the mission id in the response list.
			var isCompleted = completedMission.completedSocialMissions.Contains(mission.Id);
			scrollItem.Initialize(mission, isCompleted);
			// Scrollに設定
			grid.AddChild(scrollItem.transform);
		}
	}
}
