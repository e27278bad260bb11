using Xunit;

/// <summary>Job 68: settings and profile.</summary>
public class SettingsTests
{
	[Fact]
	public void NicknameAndNotificationHoursAreSaved()
	{
		GameHarness.LoadGame();
		var notification = new NotificationModel(Game.User.notification);
		notification.SilentFlg = true;
		notification.SilentStartHour = 22;

		GameHarness.Await(Game.User.ChangeNickname("Arthur II"));
		GameHarness.Await(Game.User.UpdateNotification(notification));

		Assert.Equal("Arthur II", Game.User.Nickname);
		Assert.True(Game.User.notification.SilentFlg);
		Assert.Equal(22, Game.User.notification.SilentStartHour);
	}
}
