/*
 * Hides itself once the user's rank level exceeds 5. On click it runs the caller's callback, then
 * asks for confirmation and opens the help URL only if the user confirmed.
 */
using System;
using UnityEngine;

public class BeginnerButton : MonoBehaviour
{
	private const int showRankLevel = 5;
	private ConfirmWindow confirm;
	private bool isOK;
	private Action onClicked;

	public void Initialize(Action onClicked)
	{
		this.onClicked = onClicked;

		//ランクレベルが表示レベルを超えた時非アクティブ
		if (Game.User.Rank.Level > showRankLevel) {
			gameObject.SetActive (false);
		}
	}

	public void OnClick()
	{
		if (onClicked != null) {
			onClicked();
		}

		// An existing window blocks a second one.
		if (confirm != null) {
			return;
		}
		// The flag is reset for each window, so the URL opens only if OK was pressed before that
		// window disappeared.
		isOK = false;
		confirm = ConfirmWindow.Generate(Localization.Get("BeginnerButton.Confirm.Message"), Localization.Get("BeginnerButton.Confirm.OK"), Localization.Get("BeginnerButton.Confirm.Cancel"));
		confirm.onOK = _ => {
			isOK = true;
		};
		confirm.OnDisappeared = () => {
			if (isOK) {
				Application.OpenURL(OfficialSite.HelpURL);
			}
		};
	}
}
