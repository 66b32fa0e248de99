// Stand-in for UnityEditor.AssetDatabase (Unity editor): writes an asset as a pretty-printed JSON file
// (JsonUtility fields, the type's full name in "m_Script") that Resources.Load reads back.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	public static class AssetDatabase
	{
		/// <summary>Writes the asset to path (relative to the current directory, folders created); the asset takes the file's name.</summary>
		public static void CreateAsset(Object asset, string path)
		{
			if (asset == null) throw new ArgumentNullException(nameof(asset));
			if (string.IsNullOrEmpty(path)) throw new ArgumentException("Empty asset path");
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
			asset.name = Path.GetFileNameWithoutExtension(path);
			File.WriteAllText(path, JsonUtility.ToJson(asset, true, asset.GetType().FullName) + "\n");
			Host.Print("[AssetDatabase] CreateAsset " + path);
		}
	}
}
