using Xunit;

/// <summary>Job 12, errors: an error answer reaches ServerErrorHandler, whose dialog restarts the scene on OK.</summary>
public class ServerErrorTests : SceneTest
{
	[Fact]
	public void AnErrorAnswerOpensTheErrorDialogAndItsOkRestartsTheScene()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
		var title = SceneController.Current;

		// The server holds no avatar 999, so it answers 404.
		Api.AvatarApi.Show(999);
		RunUntil(() => ErrorHandler.Showing, "the error dialog shows");
		var dialog = (ErrorWindow)UnityEngine.Object.FindObjectOfType(typeof(ErrorWindow));
		dialog.OnOKButton();

		RunUntil(() => SceneController.Current != title && SceneController.Current is TitleController && SceneController.Current.Loaded,
			"the title scene has started again");
		Assert.False(ErrorHandler.Showing);
		Assert.False(dialog);
		Assert.Empty(Exceptions);
	}
}
