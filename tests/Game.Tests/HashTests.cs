/*
 * Checks MD5.Generate against the standard MD5 digest of "abc".
 */
using Xunit;

public class HashTests
{
	[Fact]
	public void Md5GivesTheLowerCaseHexDigestOfTheUtf8Text()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Generate("abc"));
	}
}
