// Stand-in for UnityEngine.Resources (Unity engine): loads assets from Assets/Resources under the current
// directory (the repo root): ScriptableObjects from the JSON `.asset` files that AssetDatabase.CreateAsset
// writes, TextAssets from text or binary files, placeholder Sprites for `.png` files.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".csv", ".txt", ".json", ".bytes", ".xml" };

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
			Type type = systemTypeInstance;
			string file = Path.Combine("Assets", "Resources", path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".asset") && (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject))))
				return LoadAsset(file + ".asset", type);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string text = s_textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
				if (text != null) return new TextAsset(File.ReadAllBytes(text)) { name = name };
			}
			if (type.IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png")) return Sprite.Blank(name);
			return null;
		}

		// Host-side: reads an asset file (JSON with its type in "m_Script") into a new ScriptableObject named
		// after the file; null if the file is missing or holds another type. Used by Load and AssetDatabase.
		internal static ScriptableObject LoadAsset(string file, Type type)
		{
			if (!File.Exists(file)) return null;
			string json = File.ReadAllText(file);
			Type stored = null;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
				if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("m_Script", out JsonElement script) && script.ValueKind == JsonValueKind.String)
					stored = FindType(script.GetString());
			}
			catch (JsonException e) { throw new ArgumentException("Asset " + file + " is not valid JSON: " + e.Message, e); }
			Type create = stored != null && type.IsAssignableFrom(stored) ? stored : type;
			if (stored != null && !type.IsAssignableFrom(stored) || create.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(create)) return null;
			ScriptableObject asset = ScriptableObject.CreateInstance(create);
			JsonUtility.FromJsonOverwrite(json, asset);
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		static Type FindType(string fullName) => AppDomain.CurrentDomain.GetAssemblies()
			.Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
	}
}
