using UnityEngine.Events;

/// <summary>
/// An ad network, or MainAdsService over several. The callbacks report an interstitial shown or closed
/// and a rewarded video finished (reward earned) or closed.
/// </summary>
public interface IAdService
{
	UnityAction m_onRewardedFinish { get; set; }
	UnityAction m_onAdClose { get; set; }
	UnityAction m_onAdShow { get; set; }
	UnityAction m_onRewardedClosed { get; set; }

	void Initialize(string[] parameters, bool bUserConsent);
	bool IsInterstialAdReady();
	bool IsRewardedVideoReady();
	// Both return whether the ad is being shown.
	bool ShowIntestitialAd();
	bool ShowRewardedVideo();
	void HideRewardedVideo();
}
