/*
 * Shows the terms of service window on scene load. When the window disappears, the agreement is
 * sent under a transparent lock, and then the app moves to the current tutorial scene or to
 * Ingame. The back key asks to exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniPromise;
using UniRx;

public class PolicyController : SceneController
{
	protected override void OnSceneLoaded()
	{
		TOSWindow tos = SingletonBehaviour<UIManager>.Instance.PresentUI<TOSWindow>("TOSWindow");
		tos.OnDisappeared = new System.Action(OnAgreeTOS);
	}

	void OnAgreeTOS()
	{
		Game.User.
			AgreeToTerms().
			WithLock(UIManager.LockType.Transparent).
			Done(_ => { MoveNextScene(); }).
			AddTo(this);
	}

	void MoveNextScene()
	{
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			MoveScene(SingletonBehaviour<TutorialManager>.Instance.GetTutorialSceneName());
		}
		else
		{
			MoveScene("Ingame");
		}
	}

	protected override void OnEscapeKeyPress()
	{
		ApplicationExit.ConfirmExit();
	}
}
