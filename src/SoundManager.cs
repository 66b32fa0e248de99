/*
 * Plays sound effects as one-shots: each public method hands one Inspector-assigned clip to Play,
 * which drops a missing clip or a muted setting and plays the rest on one AudioSource of this
 * GameObject.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sound effects on one AudioSource, unless SoundService has the sound off.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public AudioClip m_moveSound;
	public AudioClip m_reverseTileSound;
	public AudioClip m_teleportSound;
	public AudioClip m_ringIgnitedSound;
	public AudioClip m_ringAppearSound;
	public AudioClip m_fireSound;
	public AudioClip m_bombSound;
	public AudioClip m_collisionSound;

	private AudioSource m_audioSource;

	public void PlayMoveSound() { Play(m_moveSound); }
	public void PlayReverseTile() { Play(m_reverseTileSound); }
	public void PlayTeleportSound() { Play(m_teleportSound); }
	public void PlayRingIgnitedSound() { Play(m_ringIgnitedSound); }
	public void PlayRingAppearSound() { Play(m_ringAppearSound); }
	public void PlayFireSound() { Play(m_fireSound); }
	public void PlayBombSound() { Play(m_bombSound); }
	public void PlayCollisionSound() { Play(m_collisionSound); }

	private void Play(AudioClip clip)
	{
		// The setting is read on every call, so a toggle applies to the next sound; until
		// SoundService.Initialize has run it reads as on.
		if (clip == null || !Singleton<SoundService>.Instance.m_bSoundOn)
			return;

		// The source is found or added on the first sound played, not when the object is created.
		if (m_audioSource == null)
		{
			m_audioSource = GetComponent<AudioSource>();
			if (m_audioSource == null)
				m_audioSource = gameObject.AddComponent<AudioSource>();
		}
		m_audioSource.PlayOneShot(clip);
	}
}
