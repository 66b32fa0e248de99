using UnityEngine;
using DG.Tweening;

/// <summary>
/// The base class for all the chosen FireballElements to support for all of them by default
/// </summary>
public class FireballElement : MonoBehaviour
{
    public SpriteRenderer m_baseSprite;      // the sprite image object
    public SpriteRenderer m_glowSprite;      // the glow object

    protected Transform m_transform;      // the reference to the transform component

    protected bool m_bCanRotate;          // determines if this element can perform infinite rotation in updates
    protected bool m_bIsDisappearing;     // set while the fade-out of Dissapear runs

    /// <summary>
    /// Function that handles the initialization of the needed data of a FireballElement
    /// </summary>
    /// <param name="el">The choosable element that this FireballElement offers</param>
    public virtual void Initialize(CustomizableShopElement el)
    {
        // Fill in the sprite content based on the image object sprite
        m_baseSprite.sprite = el.m_shopElementIcon;
        m_glowSprite.sprite = el.m_shopElementGlow;
        m_bCanRotate = el.m_bHasInGameRotation;

        m_baseSprite.transform.DOKill();
        m_baseSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        if (m_bCanRotate)
        {
            // Unity's Mathf.Sign returns 1 for 0, so the direction is always ±5°. Incremental
            // loops of 5° per 0.5 s give a steady 10°/s spin.
            m_baseSprite.transform.DOLocalRotate(new Vector3(0, 0, Mathf.Sign(Random.Range(-1f, 1f)) * 5), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
    }       // end of Initialize()

    /// <summary>
    /// Function that makes the fireball element appear with an animation of scaling up and fading in
    /// </summary>
    public virtual void Show()
    {
        // Already visible elements are left alone, so repeated calls do not restart the appear
        // animation. A fade-out still running is finished first, so it cannot hide the element
        // after this Show, and the element appears again.
        if (!gameObject.activeSelf || m_bIsDisappearing)
        {
            m_glowSprite.DOKill(true);
            m_baseSprite.DOKill();
            m_baseSprite.transform.DOKill();
            m_baseSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

            if (m_bCanRotate)
            {
                m_baseSprite.transform.DOLocalRotate(new Vector3(0, 0, Mathf.Sign(Random.Range(-1f, 1f)) * 5), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            }

            gameObject.SetActive(true);

            // set up things to start from scratch
            if (m_transform == null)
                m_transform = GetComponent<Transform>();


            // The real scale is saved before zeroing. The scale-up overshoots to 1.1 and then
            // snaps back to this value.
            Vector3 fullScale = m_transform.localScale;

            m_transform.localScale = Vector3.zero;
            m_transform.DOKill();

            // Image fade in color
            Color tempColor = m_baseSprite.color;
            tempColor.a = 0;
            m_baseSprite.color = tempColor;

            m_baseSprite.DOFade(1, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine);
            // The glow takes the base sprite's colour with alpha 0, including its RGB.
            m_glowSprite.color = tempColor;
            m_glowSprite.DOFade(1, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine);

            // Image scale up until a point where animation has just finishes and a transition to making it a child of the head and boom
            m_transform.DOScale(1.1f, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine).OnComplete(() => { m_transform.localScale = fullScale; });
        }  
    }       //  end of Show()

    /// <summary>
    /// Function that disables the fireball element
    /// </summary>
    public virtual void Hide()
    {
        // Deactivates at once, with no fade, and leaves any running tweens alone.
        gameObject.SetActive(false);
    }       // end of Hide()

    /// <summary>
    /// Function that makes the fireball element disappear by scaling down to 0 and fading out components
    /// </summary>
    public virtual void Dissapear()
    {
        // set up things to start from scratch
        if (m_transform == null)
            m_transform = GetComponent<Transform>();


        // A scale-up still running is completed first, which restores the real scale. It is
        // restored after deactivation so the next Show reads the full scale instead of 0.
        m_transform.DOKill(true);
        Vector3 fullScale = m_transform.localScale;
        m_baseSprite.transform.DOKill();
        m_bIsDisappearing = true;
        m_transform.DOScale(0, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine);
        m_baseSprite.DOFade(0, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine);
        m_glowSprite.DOFade(0, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine).OnComplete(() => { m_bIsDisappearing = false; gameObject.SetActive(false); m_transform.localScale = fullScale; });
    }       // end of Disappear()
}       //  end of FireballElement	class
