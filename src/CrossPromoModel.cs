/*
 * Decides when the cross promotion may be shown. It answers CrossPromo's availability request with
 * the apps the player has neither clicked nor installed. Click state and levels played come from
 * the PlayerSave held by GameplayInfo.
 */
using MelriNor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CrossPromoModel
{
    private PlayerSave    m_saveService;
    private bool          m_bCrossPromoShown;

    public CrossPromoModel()
    {
        m_saveService = Singleton<GameplayInfo>.Instance.m_save;
    }

    /// <summary>
    /// Subscribes before calling CrossPromo.Initialize because the request is raised synchronously
    /// inside it; in the other order no listener would be found.
    /// </summary>
    public void    Initialize()
    {
        CrossPromo.s_showAvailabilityRequest += OnShowAvailabilityRequest;
        CrossPromo.Initialize();
    }

    ~CrossPromoModel()
    {
        CrossPromo.s_showAvailabilityRequest -= OnShowAvailabilityRequest;
    }
    
    public void     ShowCrossPromoWindow(UnityAction onClose)
    {
        // m_bCrossPromoShown limits the window to one showing per model instance.
        if (CanShowWindowCrossPromo())
        {
            m_bCrossPromoShown = true;
            WindowFactory.CreateAndShowCrossWindow(onClose, GetCrossPromoData());
            MainAnalyticsService.StaticReportEvent(AnalyticsEventName.CROSS_SELL_SHOWN);
        }
    }

    public void OnShowAvailabilityRequest(List <string> requested)
    {
        List<string> showList = new List<string> ();
        foreach(string appID in requested)
        {
            if(!m_saveService.GetCrossPromoClicked(appID) && !MelriNor.UtilsFunctions.IsAppInstalled(appID))
            {
                showList.Add(appID);
            }
        }

        CrossPromo.SetAvailable(showList);
    }

    public bool     CanShowWindowCrossPromo()
    {
        // isDataReady is checked first and && stops on false, so currentData is not read while it
        // is null. The window also waits until levels played reach m_nAdFreeMaxLevel.
        return CrossPromo.isDataReady &&
               !m_saveService.GetCrossPromoClicked(CrossPromo.currentData.m_strBundleID) &&
               !m_bCrossPromoShown &&
                m_saveService.GetLevelsPlayed() >= Singleton<GameController>.Instance.m_gameParameters.m_nAdFreeMaxLevel &&
               !MelriNor.UtilsFunctions.IsAppInstalled(CrossPromo.currentData.m_strBundleID);
    }

    public bool     CanShowMini()
    {
        // Unlike the window, the mini has no once-only check and no level check.
        return CrossPromo.isCrossPromoMiniEnabled &&
               CrossPromo.isDataReady &&
               !m_saveService.GetCrossPromoClicked(CrossPromo.currentData.m_strBundleID) &&
               !MelriNor.UtilsFunctions.IsAppInstalled(CrossPromo.currentData.m_strBundleID);
    }

    public RemoteSingleCrossPromoData GetCrossPromoData()
    {
        return CrossPromo.currentData;
    }
}
