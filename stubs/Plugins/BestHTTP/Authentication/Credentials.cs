// Stands in for BestHTTP's Credentials: user name and password sent with a request (Digest after a Digest challenge, else Basic).
namespace BestHTTP.Authentication
{
	public class Credentials
	{
		public Credentials(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}

		public string UserName { get; private set; }

		public string Password { get; private set; }
	}
}
