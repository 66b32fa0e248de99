using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// Adapter that relays Appodeal interstitial and rewarded-video callbacks to the UnityAction
/// properties. It registers itself as the listener in Initialize.
/// </summary>
public class AppodealAdsService : IAdService, IInterstitialAdListener, IRewardedVideoAdListener
{
    private string m_appKey;

    public AppodealAdsService(string strAndroidKey, string strIOSKey)
    {
#if UNITY_IOS
        m_appKey = strIOSKey;
#else
        m_appKey = strAndroidKey;
#endif
    }

    public UnityEngine.Events.UnityAction m_onAdShow { get; set; }
    public UnityEngine.Events.UnityAction m_onAdClose { get; set; }
    public UnityEngine.Events.UnityAction m_onRewardedFinish { get; set; }
    public UnityEngine.Events.UnityAction m_onRewardedClosed { get; set; }

    public bool IsInterstialAdReady()
    {
        return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
    }

    public bool IsRewardedVideoReady()
    {
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// disabledNetwork must not be null. An empty array disables no network. Network and permission
    /// settings are applied before Appodeal.initialize is called.
    /// </summary>
    public void Initialize(string[] disabledNetwork, bool bUserConsent)
    {
        foreach (var network in disabledNetwork)
        {
            Debug.Log("Disabling network: " + network);
            Appodeal.disableNetwork(network);
        }
        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        // Only interstitial and rewarded video are initialized. bUserConsent is passed straight
        // through as the consent flag.
        Appodeal.initialize(m_appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, bUserConsent);
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
        // Auto-cache lets Appodeal load the next ad of each type by itself, so isLoaded can turn
        // true again without manual cache calls.
        Appodeal.setAutoCache(Appodeal.INTERSTITIAL, true);
        Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, true);
    }


    public bool ShowIntestitialAd()
    {
        return Appodeal.show(Appodeal.INTERSTITIAL);
    }

    public bool ShowRewardedVideo()
    {
        return Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    public void HideRewardedVideo()
    {
        Appodeal.hide(Appodeal.REWARDED_VIDEO);
    }


    public void onInterstitialLoaded(bool isPrecache)
    {
        Debug.Log("OnInterstitialLoaded " + isPrecache);
    }

    public void onInterstitialFailedToLoad()
    {
        Debug.Log("onInterstitialFailedToLoad");
    }

    public void onInterstitialShown()
    {
    }

    public void onInterstitialClosed()
    {
        Debug.Log("onInterstitialClosed");
        if (m_onAdClose != null)
        {
            m_onAdClose.Invoke();
        }
    }

    public void onInterstitialClicked()
    {
        Debug.Log("onInterstitialClicked");
    }

    public void onInterstitialExpired()
    {
        Debug.Log("onInterstitialExpired");
    }

    /// <summary>
    /// This fires whether or not the video was watched to the end. The reward is signalled
    /// separately through onRewardedVideoFinished.
    /// </summary>
    public void onRewardedVideoClosed(bool finished)
    {
        Debug.Log("onRewardedVideoClosed");
        if(m_onRewardedClosed != null)
            m_onRewardedClosed.Invoke();
    }

    /// <summary>
    /// A load failure also raises m_onRewardedClosed, so a caller waiting on a rewarded video is
    /// released when none can load.
    /// </summary>
    public void onRewardedVideoFailedToLoad()
    {
        Debug.Log("onRewardedVideoFailedToLoad");

        if (m_onRewardedClosed != null)
            m_onRewardedClosed.Invoke();
    }

    public void onRewardedVideoShown()
    {
        Debug.Log("onRewardedVideoShown");   
    }

    public void onRewardedVideoLoaded(bool precache)
    {
        Debug.Log("onRewardedVideoLoaded " + precache);
    }

    /// <summary>
    /// Both onRewardedVideoFinished overloads raise the same callback. Amount and name are not
    /// passed on.
    /// </summary>
    public void onRewardedVideoFinished(double amount, string name)
    {
        Debug.Log("onRewardedVideoFinished");

        if (m_onRewardedFinish != null)
            m_onRewardedFinish.Invoke();
    }

    public void onRewardedVideoExpired()
    {
        Debug.Log("onRewardedVideoExpired");
    }

    public void SetAdRate(float fAdRate)
    {
        
    }

    public void onRewardedVideoLoaded()
    {
        Debug.Log("onRewardedVideoLoaded ");
    }

    public void onRewardedVideoFinished(int amount, string name)
    {
        Debug.Log("onRewardedVideoFinished");

        if (m_onRewardedFinish != null)
            m_onRewardedFinish.Invoke();
    }
}
