// Stand-in for the GameSparks SDK's AccountDetailsResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class AccountDetailsResponse : GSTypedResponse
	{
		public string UserId
		{
			get { return BaseData.GetString("userId"); }
		}
	}
}
