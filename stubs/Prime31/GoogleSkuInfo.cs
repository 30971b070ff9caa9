// Stand-in for Prime31's Google Play product listing: what the store shows for one product.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId { get; set; }

		public string title { get; set; }

		public string price { get; set; }

		public string priceCurrencyCode { get; set; }

		public float priceNum { get; set; }
	}
}
