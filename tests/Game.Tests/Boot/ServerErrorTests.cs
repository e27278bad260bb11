using UnityEngine;
using Xunit;

/// <summary>Job 12, errors: an error answer reaches ServerErrorHandler, whose dialog restarts the scene on OK.</summary>
public class ServerErrorTests
{
	[Fact(Skip = "Waits for the avatar base prefab: ErrorWindow shows the butler, whose NGUI avatar fails to build, so the dialog never closes")]
	public void AnErrorAnswerOpensTheErrorDialogAndItsOkRestartsTheScene()
	{
		GameHarness.Start();
		Player.SceneBuilder.Start("Title");
		GameHarness.RunUntil(() => SceneController.Current != null && SceneController.Current is TitleController, 5000);

		// The server holds no avatar 999, so it answers 404.
		Api.AvatarApi.Show(999);
		GameHarness.RunUntil(() => ErrorHandler.Showing, 5000);
		var dialog = (ErrorWindow)Object.FindObjectOfType(typeof(ErrorWindow));
		dialog.OnOKButton();
		GameHarness.RunUntil(() => !ErrorHandler.Showing, 5000);

		Assert.False(dialog);
	}
}
