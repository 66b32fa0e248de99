// Stand-in for Firebase.RemoteConfig (Firebase Unity SDK, legacy static API): the server is the JSON file named by the environment variable REMOTE_CONFIG; fetched and active values are kept in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	public enum ValueSource { StaticValue, DefaultValue, RemoteValue }

	public struct ConfigSettings
	{
		public bool IsDeveloperMode { get; set; }
	}

	public struct ConfigValue
	{
		readonly string m_value;

		internal ConfigValue(string value, ValueSource source) { m_value = value; Source = source; }

		public ValueSource Source { get; }
		public string StringValue => m_value ?? "";
		public bool BooleanValue => StringValue == "1" || StringValue.Equals("true", StringComparison.OrdinalIgnoreCase);
		public long LongValue => long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : (long)DoubleValue;
		public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0;
	}

	public static class FirebaseRemoteConfig
	{
		const string c_fetchedFile = "remoteconfig_fetched.json";
		const string c_activeFile = "remoteconfig_active.json";
		static readonly object s_lock = new object();
		static Dictionary<string, string> s_active;

		static FirebaseRemoteConfig()
		{
			Host.s_onReset += () => { lock (s_lock) { s_active = null; Settings = default; } };
		}

		public static ConfigSettings Settings { get; set; }

		/// <summary>Reads the server's values (REMOTE_CONFIG) and keeps them on the device as fetched; the task
		/// completes on a thread-pool thread. No server file: nothing is fetched.</summary>
		public static Task FetchAsync()
		{
			try
			{
				string server = Environment.GetEnvironmentVariable("REMOTE_CONFIG");
				if (string.IsNullOrEmpty(server) || !File.Exists(server))
				{
					Host.Print("[RemoteConfig] FetchAsync: nothing fetched");
					return Task.Run(() => { });
				}
				var fetched = new Dictionary<string, string>();
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(server)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						fetched[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
				lock (s_lock)
					Write(c_fetchedFile, fetched);
				Host.Print("[RemoteConfig] FetchAsync: " + fetched.Count + " values fetched");
				return Task.Run(() => { });
			}
			catch (Exception ex)
			{
				Host.Print("[RemoteConfig] FetchAsync failed: " + ex.Message);
				return Task.Run(() => throw ex);
			}
		}

		/// <summary>Makes the fetched values active; true if that changed anything.</summary>
		public static bool ActivateFetched()
		{
			lock (s_lock)
			{
				// A fetch not yet activated is what is new; activating it uses it up.
				Dictionary<string, string> fetched = Read(c_fetchedFile);
				bool changed = fetched != null;
				if (changed)
				{
					s_active = fetched;
					Write(c_activeFile, fetched);
					File.Delete(Path.Combine(Application.persistentDataPath, c_fetchedFile));
				}
				Host.Print("[RemoteConfig] ActivateFetched " + (changed ? "true" : "false"));
				return changed;
			}
		}

		public static ConfigValue GetValue(string key, string ns)
		{
			lock (s_lock)
				return Active().TryGetValue(key, out string value) ? new ConfigValue(value, ValueSource.RemoteValue) : new ConfigValue("", ValueSource.StaticValue);
		}

		static Dictionary<string, string> Active() => s_active ??= Read(c_activeFile) ?? new Dictionary<string, string>();

		static Dictionary<string, string> Read(string file)
		{
			string path = Path.Combine(Application.persistentDataPath, file);
			return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : null;
		}

		static void Write(string file, Dictionary<string, string> values) =>
			File.WriteAllText(Path.Combine(Application.persistentDataPath, file), JsonSerializer.Serialize(values));
	}
}
