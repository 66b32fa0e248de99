/*
 * Fans every analytics call out to each service in its list, in list order. The constructor also
 * stores the instance in a static field, so the static helpers can forward calls from code that
 * holds no reference to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainAnalyticsService : IAnalyticsService
{
    private readonly List<IAnalyticsService> m_serviceList;

    /// <summary>
    /// Set by each constructor call, so the most recently built instance receives all static calls.
    /// Before any instance is built, the static helpers throw a NullReferenceException.
    /// </summary>
    protected static MainAnalyticsService m_instance;

    public MainAnalyticsService(List<IAnalyticsService> serviceList)
    {
        // The list is kept as given, not copied, so later changes to it change where calls go.
        m_serviceList = serviceList;
        m_instance = this;
    }

    public void ReportEvent(string strName)
    {
        // An exception from one service stops the loop, so later services miss that event.
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.ReportEvent(strName);
        }
    }

    public void ReportLevelStarted(int nLvl)
    {
        // Only level starts are logged locally; the other calls are forwarded without logging.
        Debug.Log("LEVEL STARTED " + nLvl);
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.ReportLevelStarted(nLvl);
        }
    }

    public void ReportLevelEnded(int nLvl)
    {
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.ReportLevelEnded(nLvl);
        }
    }

    public void ReportEvent(string strName, string strParameterName, object value)
    {
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.ReportEvent(strName, strParameterName, value);
        }
    }

    public void ReportEvent(string strName, AnalyticsParameter[] parameters)
    {
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.ReportEvent(strName, parameters);
        }
    }

    public void SetUserProperty(string strName, string value)
    {
        foreach (var serviceItem in m_serviceList)
        {
            serviceItem.SetUserProperty(strName, value);
        }
    }

    public static void StaticReportLevelStarted(int value)
    {
        m_instance.ReportLevelStarted(value);
    }

    public static void StaticReportLevelEnded(int value)
    {
        m_instance.ReportLevelEnded(value);
    }


    public static void StaticReportEvent(string strName, string strParameterName, object value)
    {
        m_instance.ReportEvent(strName, strParameterName, value);
    }

    public static void StaticReportEvent(string strName, AnalyticsParameter[] parameters)
    {
        m_instance.ReportEvent(strName, parameters);
    }

    public static void StaticReportEvent(string strName)
    {
        m_instance.ReportEvent(strName);
    }

    public static void StaticSetUserProperty(string strName, string value)
    {
        m_instance.SetUserProperty(strName, value);
    }
}
