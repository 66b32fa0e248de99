// Stand-in for UnityEngine.Purchasing.IAPButton (Unity IAP, codeless): a press of the Button on the same GameObject asks the store for productId; the outcome comes through onPurchaseComplete / onPurchaseFailed.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	[RequireComponent(typeof(Button))]
	public class IAPButton : MonoBehaviour
	{
		[Serializable]
		public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

		[Serializable]
		public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

		public string productId;
		public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
		public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

		void Awake()
		{
			Button button = GetComponent<Button>();
			if (button != null)
				button.onClick.AddListener(PurchaseProduct);
		}

		public void PurchaseProduct() => CodelessIAPStoreListener.Instance.InitiatePurchase(productId, this);
	}
}
