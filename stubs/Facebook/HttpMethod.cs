// Stand-in for the Facebook SDK's Graph API request method.
namespace Facebook.Unity
{
	public enum HttpMethod
	{
		POST
	}
}
