/*
 * Sends events to Unity Analytics and attaches the stored user properties to each one as extra
 * parameters. Each call builds a fresh UnityAnalyticsDictionary, fills it through chained
 * AddParameter calls and passes it to Analytics.CustomEvent or to the standard level events.
 * SetUserProperty sends nothing by itself; it only updates the stored map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalyticsService : IAnalyticsService
{
    /// <summary>
    /// Keeps the latest value per user-property name, sent with every event. A repeated name
    /// overwrites the earlier value.
    /// </summary>
    private readonly Dictionary<string, string> c_userProperties = new Dictionary<string, string>();

    /// <summary>
    /// A Dictionary with chainable adders. Add throws on a repeated key, so a report throws if an
    /// event parameter shares a name with a user property or if two parameters share one name.
    /// </summary>
    private class UnityAnalyticsDictionary : Dictionary<string, object>
    {
        public UnityAnalyticsDictionary()
        {
        }

        public UnityAnalyticsDictionary AddParameter(string name, object value)
        {
            Add(name, value);
            return this;
        }

        public UnityAnalyticsDictionary AddUserProperties(Dictionary<string, string> toMerge)
        {
            foreach (string key in toMerge.Keys)
            {
                AddParameter(key, toMerge[key]);
            }
            return this;
        }

        public static UnityAnalyticsDictionary FromAnalyticsParameters(AnalyticsParameter[] parameters)
        {
            UnityAnalyticsDictionary dictParameters = new UnityAnalyticsDictionary();
            for (int i = 0; i < parameters.Length; i++)
            {
                dictParameters.AddParameter(parameters[i].m_strName, parameters[i].m_value);
            }
            return dictParameters;
        }

    }

    public void ReportEvent(string name)
    {
        Analytics.CustomEvent(name, new UnityAnalyticsDictionary().AddUserProperties(c_userProperties));
    }

    public void ReportEvent(string name, string parameterName, object value)
    {
        Analytics.CustomEvent(name, new UnityAnalyticsDictionary().AddParameter(parameterName, value).AddUserProperties(c_userProperties));
    }

    public void ReportEvent(string name, AnalyticsParameter[] parameters)
    {
        Analytics.CustomEvent(name, UnityAnalyticsDictionary.FromAnalyticsParameters(parameters).AddUserProperties(c_userProperties));
    }

    public void SetUserProperty(string name, string value)
    {
        if (c_userProperties.ContainsKey(name))
            c_userProperties[name] = value;
        else c_userProperties.Add(name, value);
    }

    public void ReportLevelStarted(int nLvl)
    {
        // LevelStart and LevelComplete receive the level number, with the user properties as their
        // extra data.
        AnalyticsEvent.LevelStart(nLvl, new UnityAnalyticsDictionary().AddUserProperties(c_userProperties));
    }

    public void ReportLevelEnded(int nLvl)
    {
        AnalyticsEvent.LevelComplete(nLvl, new UnityAnalyticsDictionary().AddUserProperties(c_userProperties));
    }

}
