/*
 * Combines several ad services into one and tries them in list order, so earlier entries take
 * priority. Initialize initializes each child and hooks its four callbacks to relays that raise
 * this object's own callbacks. OnDestroy removes those hooks; this class is not a MonoBehaviour,
 * so its owner must call OnDestroy. Interstitials are also spaced out: none counts as ready until
 * more than m_fAdRate seconds have passed since Initialize or since the last interstitial shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class MainAdsService : IAdService
{

    private List<IAdService> services;

    private float m_fLastAdShowTime;

    /// <summary>
    /// Minimum seconds between interstitials. It stays 0 until SetAdRate is called, so any elapsed
    /// time passes the check.
    /// </summary>
    private float m_fAdRate = 0;

    public MainAdsService(List<IAdService> serviceList)
    {
        services = serviceList;
    }

    public UnityEngine.Events.UnityAction m_onRewardedFinish { get; set; }
    public UnityEngine.Events.UnityAction m_onAdClose { get; set; }
    public UnityEngine.Events.UnityAction m_onAdShow { get; set; }
    public UnityEngine.Events.UnityAction m_onRewardedClosed { get; set; }

    public void Initialize(string[] parameters, bool bUserConsent)
    {
        // Starting the timer here means the gap also applies to the first interstitial after
        // startup.
        m_fLastAdShowTime = Time.realtimeSinceStartup;
        foreach(var service in services)
        {
            service.Initialize(parameters, bUserConsent);
            // Calling Initialize twice adds each relay twice, so every child event would then be
            // relayed twice.
            service.m_onRewardedFinish += RewardedFinished;
            service.m_onAdClose += AdClosed;
            service.m_onAdShow += AdShown;
            service.m_onRewardedClosed += RewardAdClosed;
        }
    }

    public void HideRewardedVideo()
    {
        foreach (var service in services)
        {
            service.HideRewardedVideo();
        }
    }

    public bool IsInterstialAdReady()
    {
        float fTimeSinceLastAd = Time.realtimeSinceStartup - m_fLastAdShowTime;
        Debug.Log("IsInterstialAdReady " + fTimeSinceLastAd);

        // For example, with m_fAdRate 30 and the last show at 100 s: at 125 s the gap is 25 and
        // this returns false even with an ad loaded; at 131 s the children are asked.
        if (fTimeSinceLastAd > m_fAdRate)
        {
            foreach (var service in services)
            {
                if (service.IsInterstialAdReady())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shows through the first child that has one ready, and starts the ad gap again.
    /// </summary>
    public bool ShowIntestitialAd()
    {
        foreach (var service in services)
        {
            if (service.IsInterstialAdReady() && service.ShowIntestitialAd())
            {
                m_fLastAdShowTime = Time.realtimeSinceStartup;
                return true;
            }
        }
        return false;
    }

    public bool ShowRewardedVideo()
    {
        foreach (var service in services)
        {
            // Rewarded videos skip the ad gap and do not restart it.
            if (service.IsRewardedVideoReady() && service.ShowRewardedVideo())
                return true;
        }
        return false;
    }

    public bool IsRewardedVideoReady()
    {
        foreach (var service in services)
        {
            if (service.IsRewardedVideoReady())
            {
                return true;
            }
        }
        return false;
    }

    public void RewardedFinished()
    {
        if (m_onRewardedFinish != null)
            m_onRewardedFinish.Invoke();
    }

    public void AdClosed()
    {
        if(m_onAdClose != null)
            m_onAdClose.Invoke();


    }

    public void AdShown()
    {
        if (m_onAdShow != null)
            m_onAdShow.Invoke();
    }

    public void RewardAdClosed()
    {
        if (m_onRewardedClosed != null)
            m_onRewardedClosed.Invoke();
    }

    public void OnDestroy()
    {
        foreach (var service in services)
        {
            service.m_onAdClose -= AdClosed;
            service.m_onRewardedFinish -= RewardedFinished;
            service.m_onAdShow -= AdShown;
            service.m_onRewardedClosed -= RewardAdClosed;
        }
    }

    public void SetAdRate(float fAdRate)
    {
        m_fAdRate = fAdRate;
        Debug.Log("Ad rate set to " + m_fAdRate);
    }
}
