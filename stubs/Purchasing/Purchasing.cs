// Stand-in for Unity IAP (UnityEngine.Purchasing): the store never initialises, so nothing can be bought (unpaid).
namespace UnityEngine.Purchasing
{
	public class CodelessIAPStoreListener
	{
		/// <summary>Always false: the store is never ready.</summary>
		public static bool initializationComplete => false;

		public static CodelessIAPStoreListener Instance { get; } = new CodelessIAPStoreListener();

		CodelessIAPStoreListener() { }

		/// <summary>No products are known.</summary>
		public Product GetProduct(string productID) => null;

		/// <summary>Never reached while the store is not ready.</summary>
		public void InitiatePurchase(string productID) { }
	}

	public class Product
	{
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public ProductDefinition definition { get; } = new ProductDefinition();
	}

	public class ProductDefinition
	{
		public string id { get; } = "";
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "";
	}
}
