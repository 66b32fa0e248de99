using MelriNor;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The VIP subscription offer. "Subscribe" is an IAP button for "subscription_2" whose results go
/// to GameplayInfo; the window stays open while the purchase is pending and closes once it
/// completes. "Close" declines.
/// </summary>
public class VIPWindow : Window
{
	public const string PRODUCT_ID = "subscription_2";

	public void Initialize(UnityAction onClose)
	{
		m_onClose = onClose;
		AddText("Message", "VIP_MESSAGE");

		Button subscribe = AddButton("Subscribe", "SUBSCRIBE", null);
		IAPButton iapButton = subscribe.gameObject.AddComponent<IAPButton>();
		iapButton.productId = PRODUCT_ID;
		iapButton.onPurchaseComplete.AddListener(GameplayInfo.Instance.OnPurchaseComplete);
		iapButton.onPurchaseComplete.AddListener(product => OnClosePressed());
		iapButton.onPurchaseFailed.AddListener(GameplayInfo.Instance.OnPurchaseFailed);

		AddButton("Close", "close", OnClosePressed);

		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.IAP_WINDOW_SHOWN);
	}

	private void OnClosePressed()
	{
		if (!IsClosed)
			MainAnalyticsService.StaticReportEvent(AnalyticsEventName.IAP_WINDOW_CLOSED);

		Close(m_onClose);
	}

	public override void OnBackPressed()
	{
		OnClosePressed();
	}
}
