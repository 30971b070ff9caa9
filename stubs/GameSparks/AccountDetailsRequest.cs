// Stand-in for the GameSparks SDK's AccountDetailsRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base("AccountDetailsRequest")
		{
		}
	}
}
