/*
 * Wraps Firebase Remote Config with typed getters that fall back to a caller default. Fetch
 * downloads values and calls back when the task ends. ActivateFetched applies them and notifies
 * m_onChange listeners such as CrossPromo, and the getters read the active values. Any exception
 * sets s_bRemoteConfigError, after which every call here is skipped and the getters return their
 * defaults for the rest of the run.
 */
using Firebase.RemoteConfig;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public static class RemoteConfig
{
	public static UnityAction m_onChange = null;

	/// <summary>
	/// The continuation has no condition, so the callback runs whether the fetch succeeded or
	/// failed. Fetched values take effect only after ActivateFetched.
	/// </summary>
	public static void Fetch(UnityAction onFetchCompleted)
	{
		if (!s_bRemoteConfigError) {
			try {
				Task.WhenAll(new Task[] {
					FirebaseRemoteConfig.FetchAsync()
				}).ContinueWith(delegate (Task task) {
					onFetchCompleted();
				});
			} catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
	}

	public static void ActivateFetched()
	{
		if (!s_bRemoteConfigError) {
			try {

				ConfigSettings settings = FirebaseRemoteConfig.Settings;
				settings.IsDeveloperMode = true;
				FirebaseRemoteConfig.Settings = settings;

				bool bActivated = FirebaseRemoteConfig.ActivateFetched();
				Debug.Log("ActivateFetched()");
				// Listeners hear only when ActivateFetched returns true.
				if (bActivated && m_onChange != null) {
					m_onChange();
				}
			} catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
	}

	public static bool GetBool(string key, bool defaultValue = false)
	{
		if (!s_bRemoteConfigError) {
			try {

				ConfigValue value = FirebaseRemoteConfig.GetValue(key, null);

				// A StaticValue source means the key has neither a fetched value nor an in-app
				// default, so the caller's default is used instead of the library's static value.
				if (value.Source == ValueSource.StaticValue) {
                    return defaultValue;
                }

                return value.BooleanValue;
            } catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
		return defaultValue;
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		// Narrowed from GetLong; in the default unchecked context, a value outside the int range
		// keeps only its low 32 bits.
		return (int)GetLong(key, defaultValue);
	}

	public static long GetLong(string key, long defaultValue = 0L)
	{
		if (!s_bRemoteConfigError) {
			try {

				ConfigValue value = FirebaseRemoteConfig.GetValue(key, null);

				if (value.Source == ValueSource.StaticValue) {
                    return defaultValue;
                }

                return value.LongValue;
            } catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue = "")
	{
		if (!s_bRemoteConfigError) {
			try {

                ConfigValue value = FirebaseRemoteConfig.GetValue(key, null);

				if (value.Source == ValueSource.StaticValue) {
                    return defaultValue;
                }

                return value.StringValue;
            } catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		// Narrowed from GetDouble, so precision beyond float is lost.
		return (float)GetDouble(key, defaultValue);
	}

	public static double GetDouble(string key, double defaultValue = 0.0)
	{
		if (!s_bRemoteConfigError) {
			try {
                ConfigValue value = FirebaseRemoteConfig.GetValue(key, null);

				if (value.Source == ValueSource.StaticValue) {
                    return defaultValue;
                }

                return value.DoubleValue;
            } catch (Exception ex) {
				Debug.LogError("RemoteConfig error: " + ex.Message);
				s_bRemoteConfigError = true;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Shared by every method and never reset once set.
	/// </summary>
	static bool s_bRemoteConfigError;
}
