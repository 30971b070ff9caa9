// Stand-in for Prime31's record of a Google Play purchase; the billing stand-in never makes one.
namespace Prime31
{
	public class GooglePurchase
	{
		public string productId { get; private set; }

		public string originalJson { get; private set; }

		public string signature { get; private set; }
	}
}
