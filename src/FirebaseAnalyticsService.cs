/*
 * Sends events, level starts and ends, and user properties to Firebase Analytics. Every call runs
 * inside a try block. The first exception from any of them sets a static flag, and from then on
 * every later call on every instance returns without sending. AnalyticsParameter arrays are turned
 * into Firebase Parameter objects before sending.
 */
using System;
using Firebase.Analytics;
using UnityEngine;

public class FirebaseAnalyticsService : IAnalyticsService
{
    /// <summary>
    /// Static and never cleared here, so one failure turns Firebase reporting off for the rest of
    /// the process.
    /// </summary>
    private static bool m_bFirebaseAnalyticsError = false;

    public void ReportEvent(string name)
    {
        if (!m_bFirebaseAnalyticsError)            {

            try
            {
                FirebaseAnalytics.LogEvent(name);
            }
            catch(Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }

    public void ReportEvent(string name, string parameterName, object value)
    {
        if (!m_bFirebaseAnalyticsError)
        {
            try
            {
                // The single name and value are wrapped into a one-element array, so they go
                // through the same array conversion.
                FirebaseAnalytics.LogEvent(name, GetParametersArray(new AnalyticsParameter[] { new AnalyticsParameter(parameterName, value) }));
            }
            catch (Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }

    public void ReportEvent(string name, AnalyticsParameter[] parameters)
    {
        if (!m_bFirebaseAnalyticsError)
        {
            try
            {
                // The conversion runs inside the try, so a null parameters array throws there and
                // also sets the error flag.
                FirebaseAnalytics.LogEvent(name, GetParametersArray(parameters));
            }
            catch (Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }

    public void SetUserProperty(string name, string value)
    {
        if (!m_bFirebaseAnalyticsError)
        {
            try
            {
                FirebaseAnalytics.SetUserProperty(name, value);
            }
            catch (Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }

    private static Parameter[] GetParametersArray(AnalyticsParameter[] parameters)
    {
        // Only string, int and float values are converted, matched on their exact boxed type. Any
        // other type, such as a double like 1.5 or a bool, leaves its slot null, so the result
        // always has the input's length.
        Parameter[] firebaseParameters = new Parameter[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            AnalyticsParameter parameter = parameters[i];
            if (parameter.m_value is string str)
            {
                firebaseParameters[i] = new Parameter(parameter.m_strName, str);
                continue;
            }
            if (parameter.m_value is int nVal)
            {
                firebaseParameters[i] = new Parameter(parameter.m_strName, nVal);
                continue;
            }
            if (parameter.m_value is float fVal)
            {
                firebaseParameters[i] = new Parameter(parameter.m_strName, fVal);
                continue;
            }
        }
        return firebaseParameters;
    }
    public void ReportLevelStarted(int nLvl)
    {
        if (!m_bFirebaseAnalyticsError)
        {
            try
            {
                // Uses the FirebaseAnalytics level-start event name, with the level number as its
                // level parameter.
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelStart, FirebaseAnalytics.ParameterLevel, nLvl);
            }
            catch (Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }
    public void ReportLevelEnded(int nLvl)
    {
        if (!m_bFirebaseAnalyticsError)
        {
            try
            {
                // Same as ReportLevelStarted, but with the level-end event name.
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelEnd, FirebaseAnalytics.ParameterLevel, nLvl);
            }
            catch (Exception ex)
            {
                Debug.LogError("FirebaseAnalyticsService FirebaseAnalytics error: " + ex.Message);
                m_bFirebaseAnalyticsError = true;

            }
        }
    }

}
