using Xunit;

/// <summary>Job 3, sign-in: a call refused for a stale token signs in again and is sent once more.</summary>
public class SignInRetryTests
{
	[Fact]
	public void ACallRefusedForItsTokenSignsInAgainAndIsRetried()
	{
		GameHarness.Start();
		ServerApi.SetAccessToken(new ApiSession("stale", "2000-01-01 00:00:00 +00:00"));

		var env = GameHarness.Await(Api.GameApi.Environment(), 5000);

		Assert.Equal("r1", env.mstRevision);
	}
}
