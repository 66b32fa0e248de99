/*
 * Adds a star particle animation to FireballElement, started on Show and stopped on Hide.
 */
using UnityEngine;

public class DiscoBall : FireballElement
{
    public ParticleSystem m_starAnim;

    public override void Show()
    {
        base.Show();
        m_starAnim.Play();
    }

    public override void Hide()
    {
        base.Hide();
        m_starAnim.Stop();
    }

}
