using UnityEngine;

/// <summary>
/// The player's sound setting, kept in PlayerPrefs ("sound": 1 on, 0 off; on by default).
/// </summary>
public class SoundService : Singleton<SoundService>
{
	public const string SOUND_KEY = "sound";

	public bool m_bSoundOn { get; private set; } = true;

	public void Initialize()
	{
		m_bSoundOn = PlayerPrefs.GetInt(SOUND_KEY, 1) != 0;
	}
}
