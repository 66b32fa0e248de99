// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key-value settings kept in memory and written to
// playerprefs.json in Application.persistentDataPath at each change, so they survive between runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static readonly object s_lock = new object();
		static Dictionary<string, object> s_values; // int, float or string; null until first use

		// A reset stands for a new launch: the values are read again (perhaps from another folder) at next use.
		static PlayerPrefs() => Host.s_onReset += () => { lock (s_lock) s_values = null; };

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static void SetString(string key, string value) => Set(key, value ?? "");

		public static void Save() { lock (s_lock) Write(); }

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_lock) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		static void Set(string key, object value)
		{
			lock (s_lock) { Values[key] = value; Write(); }
		}

		static Dictionary<string, object> Values => s_values ??= Read();

		// The file is one JSON object: ints are written as integers, floats always with a '.' or exponent.
		static Dictionary<string, object> Read()
		{
			var values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return values;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
					else if (p.Value.ValueKind != JsonValueKind.Number) continue;
					else if (p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) values[p.Name] = p.Value.GetSingle();
					else values[p.Name] = p.Value.GetInt32();
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is IOException)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
			}
			return values;
		}

		static void Write()
		{
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Indented = true }))
			{
				w.WriteStartObject();
				foreach (var pair in Values)
				{
					w.WritePropertyName(pair.Key);
					if (pair.Value is string s) w.WriteStringValue(s);
					else if (pair.Value is int i) w.WriteNumberValue(i);
					else
					{
						float f = (float)pair.Value;
						string text = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0.0";
						w.WriteRawValue(text.IndexOfAny(new[] { '.', 'E' }) >= 0 ? text : text + ".0");
					}
				}
				w.WriteEndObject();
			}
			File.WriteAllBytes(FilePath, stream.ToArray());
		}
	}
}
