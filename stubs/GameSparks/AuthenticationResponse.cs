// Stand-in for the GameSparks SDK's AuthenticationResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class AuthenticationResponse : GSTypedResponse
	{
		public string DisplayName
		{
			get { return BaseData.GetString("displayName"); }
		}

		public string UserId
		{
			get { return BaseData.GetString("userId"); }
		}
	}
}
