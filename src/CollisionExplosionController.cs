/*
 * Plays a coloured collision effect. Initialize places the object and sets the start colour of
 * both particle systems. StartExplosion then gives a light or heavy haptic pulse, plays the wave
 * at once and plays the explosion after m_fShowParticlesDelay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;

public class CollisionExplosionController : MonoBehaviour
{
    public ParticleSystem m_explosion;
    public ParticleSystem m_wave;

    public float m_fShowParticlesDelay = 0;

    //Set color and position of explosion
    public void Initialize(Vector3 pos, Color col)
    {
        GetComponent<Transform>().localPosition = pos;

        ParticleSystem.MainModule main = m_explosion.main;
        main.startColor = col;
        main = m_wave.main;
        main.startColor = col;
    }

    //Start explosion with delay
    public void StartExplosion(bool bExplosionWithShield)
    {
        //Haptic feedback
        MMVibrationManager.Haptic(bExplosionWithShield?HapticTypes.LightImpact : HapticTypes.HeavyImpact);
        m_wave.Play();
        // The delay runs in a coroutine, so this GameObject must be active for the delayed
        // explosion to start.
        StartCoroutine(StartParticlesExploding());
    }

    IEnumerator StartParticlesExploding()
    {
        yield return new WaitForSeconds(m_fShowParticlesDelay);
        m_explosion.Play();
    }

}
