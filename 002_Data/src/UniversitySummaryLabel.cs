/*
 * Shows the user's university top count against the opened university total, and opens the
 * graduate window on click. It hides itself when universities are unavailable.
 */
using UnityEngine;
using Model;

public class UniversitySummaryLabel : MonoBehaviour {
	[SerializeField]
	private UILabel label;

	private System.Action onClicked;

	public void Initialize(UserModel user, System.Action onClicked) {
		this.onClicked = onClicked;
		if (user.IsUniversityAvailable()) {
			gameObject.SetActive(true);
			label.text = UniversityTopCountLabelText(user);
		} else {
			gameObject.SetActive(false);
		}
	}

	string UniversityTopCountLabelText(UserModel user) {
		// For example, a UniversityTopCount of 3 and an OpenedCount of 10 give "3/10".
		return string.Format("{0}/{1}", user.UniversityTopCount, MstUniversity.OpenedCount());
	}

	public void OnClicked()
	{
		if (onClicked != null) onClicked();
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<UniversityTopGraduateWindow>();
		win.Initialize();
	}
}
