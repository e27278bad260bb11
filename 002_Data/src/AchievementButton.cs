/*
 * Closes all UI on click. At home, with no window opened yet, it first plays the achievement
 * supplemental tutorial, whose callback refreshes the achieved effect and presents the window.
 */
using UnityEngine;

/// <summary>
/// アチーブメントボタン
/// </summary>
public class AchievementButton : MonoBehaviour
{

	[SerializeField]
	GameObject achieveEffect;
	AchievementWindow achievementWindow;

	public void ChangeEffect(bool active)
	{
		achieveEffect.SetActive(active);
	}

	/// <summary>
	/// アチーブメント画面に遷移する
	/// </summary>
	public void OnAchievementButtonClicked()
	{
		SingletonBehaviour<UIManager>.Instance.CloseAllUI();

		// Once a window is stored and still alive, later clicks only close UI.
		if (SceneContext.IsHome && (achievementWindow == null)) {
			SingletonBehaviour<TutorialManager>.Instance.Insert(
				SupplementalTutorialModel.Categories.Achievement,
				() => {
					ChangeEffect(SceneContext.IsHome && IngameController.Instance.User.achievementTrackers.ExistsAchieved());
					achievementWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AchievementWindow>(
						"AchievementWindow");
				});
		}
	}
}
