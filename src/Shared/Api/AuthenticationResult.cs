/*
 * Carries an authentication flag and a login token as properties.
 */
namespace norsaFen.Shared.Api
{
	public class AuthenticationResult
	{
		public bool IsAuthenticated { get; set; }

		public string LoginToken { get; set; }
	}
}
