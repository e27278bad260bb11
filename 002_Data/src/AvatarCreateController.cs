/*
 * Runs the avatar creation scene. Once the base controller finishes loading, it starts the scene
 * music and opens the creation UI. On completion it advances the tutorial and moves to the Ingame
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Model;
using Api;

public class AvatarCreateController : SceneController
{
	public string userName;

	/// <summary>
	/// Yields null when the current scene's controller is of another type.
	/// </summary>
	public static AvatarCreateController Instance
	{
		get{ return SceneController.Current as AvatarCreateController; }
	}

	#region implemented abstract members of SceneController

	protected override IEnumerator LoadSceneRoutine ()
	{
		yield return null;
		SingletonBehaviour<BgmManager>.Instance.Play("RYOUKA", true);
	}

	protected override void OnSceneLoaded()
	{
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI("AvatarCreate_Base");
		ui.Open();
	}
	#endregion

	public void OnAvatarCreateEnd()
	{
		// まだチュートリアルが残っている可能性があるため、完走
		SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();

		MoveScene("Ingame");
	}

	protected override void OnEscapeKeyPress()
	{
		ApplicationExit.ConfirmExit();
	}
}
