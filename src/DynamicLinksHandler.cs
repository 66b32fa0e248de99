/*
 * Records where a launch came from, using the origin query value of a received Firebase dynamic
 * link, and reports it to analytics. Ten seconds after Initialize the user acquisition source is
 * fixed. A source already in PlayerSave is reported again; otherwise the current origin is stored
 * and reported, so the first value saved stays for later runs.
 */
using Firebase.DynamicLinks;
using MelriNor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicLinksHandler : MonoBehaviour
{
    PlayerSave m_playerSave;
    /// <summary>
    /// Stays "default" when no link arrives within the wait.
    /// </summary>
    string m_strOrigin = "default";

    public void Initialize()
    {
        m_playerSave = Singleton<GameplayInfo>.Instance.m_save;
        try
        {
            DynamicLinks.DynamicLinkReceived += OnDynamicLink;
            return;
        }
        catch (Exception ex)
        {
            Debug.LogError("An exception has ocurred: " + ex.Message);
            return;

        }
        finally
        {
			// Inside finally, so the coroutine starts whether subscribing succeeds or throws.
			StartCoroutine(WaitAndSetUASourceProperty());
        }
    }

    void OnDynamicLink(object sender, EventArgs args)
    {
        try
        {
            // If the arguments are of another type, the null result makes the next line throw, and
            // the catch below logs it.
            var linkArgs = args as ReceivedDynamicLinkEventArgs;

            m_strOrigin = URLUtils.GetQueryValue(linkArgs.ReceivedDynamicLink.Url.Query, "origin");
            Debug.Log("Application run from following origin: " + m_strOrigin);

            MainAnalyticsService.StaticReportEvent(AnalyticsEventName.DEEP_LINK_SOURCE_OPEN,
                                                   AnalyticsParameterName.DEEP_LINK_ORIGIN, m_strOrigin);
        }
        catch (Exception ex)
        {
            Debug.LogError("An exception has ocurred: " + ex.Message);
        }
    }

    IEnumerator WaitAndSetUASourceProperty()
    {
        float waitingTimeInSeconds = 10.0f;

        yield return new WaitForSeconds(waitingTimeInSeconds);

        // A source saved on an earlier run wins over the origin of this launch.
        if (m_playerSave.m_strUASource == string.Empty)
        {
            // set UA source from dynamic link;
            MainAnalyticsService.StaticSetUserProperty(UserProperty.UA_SOURCE, m_strOrigin);
            MainAnalyticsService.StaticReportEvent(AnalyticsEventName.UA_SOURCE_SET,
                                                   AnalyticsParameterName.DEEP_LINK_ORIGIN, m_strOrigin);
            m_playerSave.m_strUASource = m_strOrigin;

            Debug.Log("UA origin set to: " + m_strOrigin);
        }
        else
        {
            MainAnalyticsService.StaticSetUserProperty(UserProperty.UA_SOURCE, m_playerSave.m_strUASource);
            MainAnalyticsService.StaticReportEvent(AnalyticsEventName.UA_SOURCE_SET,
                                                   AnalyticsParameterName.DEEP_LINK_ORIGIN, m_playerSave.m_strUASource);
            Debug.Log("UA Origin set from save to: " + m_playerSave.m_strUASource);
        }
    }

    private void OnDisable()
    {
        try
        {
            DynamicLinks.DynamicLinkReceived -= OnDynamicLink;
        }
        catch (Exception ex)
        {
            Debug.LogError("An exception has ocurred: " + ex.Message);
        }
    }
}
