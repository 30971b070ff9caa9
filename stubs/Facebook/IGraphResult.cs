// Stand-in for the Facebook SDK's Graph API result: Error is null on success.
namespace Facebook.Unity
{
	public interface IGraphResult
	{
		string Error { get; }
	}
}
