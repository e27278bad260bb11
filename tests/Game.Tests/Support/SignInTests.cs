/*
 * Starts the harness and checks that authenticating yields a non-empty access token.
 */
using Xunit;

public class SignInTests
{
	[Fact]
	public void SignInAnswersTheChallengeAndGivesASession()
	{
		GameHarness.Start();
		var session = GameHarness.Await(Api.GameApi.Authenticate(), 5000);
		Assert.False(string.IsNullOrEmpty(session.AccessToken));
	}
}
