using UnityEngine;

/// <summary>
/// Keeps the save string in PlayerPrefs under one key.
/// </summary>
public class PlayerPrefsService : ISaveService
{
	private readonly string m_strKey;

	public PlayerPrefsService(string strKey)
	{
		m_strKey = strKey;
	}

	public string GetSave()
	{
		return PlayerPrefs.GetString(m_strKey, string.Empty);
	}

	public void SetSave(string data)
	{
		PlayerPrefs.SetString(m_strKey, data);
		PlayerPrefs.Save();
	}
}
