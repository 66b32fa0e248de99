using UnityEngine;
using DG.Tweening;

/// <summary>
/// Element that implements the Eyeball Fireball element. This element has all the common fireball properties
/// but gives the fireball an eye that looks like blinking peridocally
/// </summary>
public class EyeBall : FireballElement
{
    protected Sequence m_blinkAnim;     // the blink animation object

    /// <summary>
    /// The base is not called, so the sprites are not replaced from el. The spin is stopped and
    /// reset, and rotation stays off whatever el says.
    /// </summary>
    public override void Initialize(CustomizableShopElement el)
    {
        m_bCanRotate = el.m_bHasInGameRotation;
        m_baseSprite.transform.DOKill();
        m_baseSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        // no rotation functionality for eyeball fireball element
        m_bCanRotate = false; 
    }

    /// <summary>
    /// Overriden show function that gives the animation to the eyeball functionality. In order to be consistent with eye blinking look and timing
    /// </summary>
    public override void Show()
    {
        base.Show();

        Transform t = m_baseSprite.transform;

        //  handle the blink animation
        if(m_blinkAnim != null)
        {
            // Kill(false) can stop mid-blink with a squashed eye, so the scale is restored.
            m_blinkAnim.Kill(false);
            t.localScale = new Vector3(1, 1, 1);
        }

        // Blink cycle: wait, close over BLINK_TRANSITION, stay closed for BUBBLY_DURATION, reopen,
        // repeat forever.
        m_blinkAnim = DOTween.Sequence();

        m_blinkAnim.AppendInterval(MelriNor.Constants.BLINK_WAIT);
        m_blinkAnim.Append(t.DOScaleY(0, MelriNor.Constants.BLINK_TRANSITION));
        m_blinkAnim.AppendInterval(MelriNor.Constants.BUBBLY_DURATION);
        m_blinkAnim.Append(t.DOScaleY(1, MelriNor.Constants.BLINK_TRANSITION));

        m_blinkAnim.SetLoops(-1, LoopType.Restart);
    }       // end of Show()

    /// <summary>
    /// Function that fades out all the components of the Fireball element so it can simulate the disappering animation in some cases.
    /// Overrides the base class Disappear() function
    /// </summary>
    public override void Dissapear()
    {
        base.Dissapear();

        // kill the indefinite blink
        if(m_blinkAnim != null)
        {
            // The loop never ends by itself and would keep scaling the sprite while it fades out.
            m_blinkAnim.Kill(false);
        }
    }       // end of Disappear()
}       //  end of EyeBall	class
