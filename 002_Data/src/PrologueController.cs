/*
 * Plays the prologue scene. Loading waits a frame, clears local storage and starts the background
 * music, and on load all local notifications are cancelled and the prologue view is shown. When
 * the view finishes, one tutorial step is completed, and after TutorialModel.NextState resolves
 * the scene moves to avatar creation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniPromise;
using UniRx;

public class PrologueController : SceneController
{
	[SerializeField]
	GameObject animationObj;
	[SerializeField]
	GameObject nextObj;
	[SerializeField]
	PrologueView currentPrologue;

	protected override IEnumerator LoadSceneRoutine()
	{
		yield return null;
		// ここでクリアせんとローカルストレージ保存が時間に負けて失敗しよる
		LocalStorage.Clear();
		SingletonBehaviour<BgmManager>.Instance.Play("RYOUKA", true);
	}

	protected override void OnSceneLoaded()
	{
		LocalNotificationManager.CancelAllNotification();
		ShowPrologue();
	}

	public void ShowPrologue()
	{
		nextObj.SetActive(true);
		animationObj.SetActive(true);
		currentPrologue.gameObject.SetActive(true);
		// Assigning replaces any earlier handler, so calling ShowPrologue again still leaves a
		// single finish handler.
		currentPrologue.OnFinish = new System.Action(PrologueFinish);
	}

	public void PrologueFinish()
	{
		SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
		TutorialModel.
			NextState().
			Done(_ => MoveScene("AvatarCreate")).
			AddTo(this);
	}

	protected override void OnEscapeKeyPress()
	{
		ApplicationExit.ConfirmExit();
	}
}
