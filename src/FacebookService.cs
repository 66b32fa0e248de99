/*
 * Wraps the Facebook SDK. Initialize either starts the SDK, or, if the SDK is already running,
 * only activates the app. The SDK's completion callback activates the app and asks for deferred
 * app-link data. The deep-link callback logs an opened_game_from event carrying the link's origin
 * query value. The static helpers send level and rating events through the singleton instance.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;


public class FacebookService : Singleton<FacebookService>
{

    public void Initialize()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            Debug.Log("[FacebookService] Facebook not initialized - proceeding with initialization");
            FB.Init(OnInitCompleted);
        }
        else
        {
            Debug.Log("[FacebookService] Facebook service already initialized - proceeding with app activation");
            // Deferred link data is fetched only after a fresh FB.Init, not on this path.
            FB.ActivateApp();
        }

    }

    private void OnInitCompleted()
    {
        if (FB.IsInitialized)
        {
            Debug.Log("[FacebookService] Facebook service initialization completed - proceeding with app activation");
            FB.ActivateApp();
            FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
        }
        else
        {
            Debug.LogWarning("[FacebookService] Failed to initialize facebook service");
        }
    }


    private void DeepLinkCallback(IAppLinkResult result)
    {
        // Contains matches origin anywhere in the URL. If origin= itself is absent, GetQueryValue
        // catches the failed split, and the event is logged with a single space as its origin.
        if (result != null && result.TargetUrl != null && result.TargetUrl.Contains("origin"))
        {
            string origin = URLUtils.GetQueryValue(result.TargetUrl, "origin");
            Debug.Log("[FacebookService] Application run from following origin: " + origin);

            var param = new Dictionary<string, object>();
            param["origin"] = origin;
            FB.LogAppEvent("opened_game_from", null, param);
        }
    }

    public void LevelAchieved(int lvl)
    {
        var param = new Dictionary<string, object>();
        param["fb_level"] = lvl;
        FB.LogAppEvent("fb_mobile_level_achieved", null, param);
    }

    public void GameRated()
    {
        FB.LogAppEvent("fb_mobile_rate", null, null);
    }

    public static void OnGameRated()
    {
        Singleton<FacebookService>.Instance.GameRated();
    }

    public static void OnLevelAchieved(int lvl)
    {
        Singleton<FacebookService>.Instance.LevelAchieved(lvl);
    }
}
