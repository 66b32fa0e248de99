// Stand-in for UnityEngine.Purchasing (Unity IAP): a product of the store's catalog and why a purchase failed.
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id) { this.id = id; }
		public string id { get; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get; }
	}

	public class Product
	{
		// Host-side: Unity IAP makes products itself; tests make a purchased one with this.
		public Product(string id, decimal price, string isoCurrencyCode, string receipt)
		{
			definition = new ProductDefinition(id);
			metadata = new ProductMetadata(price, isoCurrencyCode);
			this.receipt = receipt;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public string receipt { get; }
	}
}
