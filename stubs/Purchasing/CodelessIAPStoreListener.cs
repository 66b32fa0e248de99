// Stand-in for UnityEngine.Purchasing.CodelessIAPStoreListener (Unity IAP, codeless): a store that answers unpaid: every purchase fails (PaymentDeclined) and no subscription is active.
namespace UnityEngine.Purchasing
{
	public class CodelessIAPStoreListener
	{
		static CodelessIAPStoreListener s_instance;

		static CodelessIAPStoreListener() { Host.s_onReset += () => s_instance = null; }

		/// <summary>The store initializes when first used (here at once).</summary>
		public static bool initializationComplete => Instance != null;

		public static CodelessIAPStoreListener Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new CodelessIAPStoreListener();
					Host.Print("[IAP] Store initialized");
				}
				return s_instance;
			}
		}

		/// <summary>Added by the project to the listener: no receipt of a paid subscription exists in this store.</summary>
		public bool IsSubscriptionCancelledOrExpired() => true;

		/// <summary>The payment is declined: the button hears of it on a later frame.</summary>
		public void InitiatePurchase(string productId, IAPButton button)
		{
			Host.Print("[IAP] InitiatePurchase " + productId);
			Host.Later(() =>
			{
				Host.Print("[IAP] Purchase " + productId + " failed: " + PurchaseFailureReason.PaymentDeclined);
				if (button != null)
					button.onPurchaseFailed.Invoke(new Product(productId, 0m, null, null), PurchaseFailureReason.PaymentDeclined);
			});
		}
	}
}
