/*
 * Plays looping hint animations on a sprite using DOTween, and can stop them. Awake caches the
 * transform and creates the sequence list, so it must run before Initialize or either animation
 * call. AnimateSideways and AnimateDepthways each kill the sequences in m_activeSequences before
 * starting their own, so only one mode runs at a time. Deactivate kills everything and leaves the
 * sprite fully transparent at normal scale.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HintElement : MonoBehaviour
{
    public SpriteRenderer m_spriteRenderer;
    private Transform m_transform;
    public Transform m_rootTransform;
    /// <summary>
    /// Holds the looping sequences started here; they repeat until killed, so they are kept here to
    /// be killed later.
    /// </summary>
    private List<Sequence> m_activeSequences;

    private void Awake()
    {
        m_transform = GetComponent<Transform>();
        m_activeSequences = new List<Sequence>();
    }

    public void Initialize(Vector3 position)
    {
        m_transform.localPosition = position;
    }

    public void Deactivate()
    {
        KillSequences();
        m_spriteRenderer.DOKill();
        m_transform.DOKill();
        m_rootTransform.DOKill();
        m_rootTransform.localScale = Vector3.one;
        Color finalColor = m_spriteRenderer.color;
        finalColor.a = 0.0f;
        m_spriteRenderer.color = finalColor;
    }

    private void KillSequences()
    {
        for (int i = 0; i < m_activeSequences.Count; ++i)
        {
            m_activeSequences[i].Kill();
            // Decrementing i after the removal keeps it at index 0, so the loop kills and removes
            // every entry until the list is empty.
            m_activeSequences.RemoveAt(i--);
        }
    }

    public void AnimateSideways(Transform target)
    {
        KillSequences();
        // The offset from the current position to the target, so the move ends exactly at target's
        // local position.
        Vector3 shift = target.localPosition - m_transform.localPosition;
        m_rootTransform.localScale = Vector3.one;
        Color baseColor = m_spriteRenderer.color;
        baseColor.a = 0.75f;
        m_spriteRenderer.color = baseColor;
        Sequence seq = DOTween.Sequence();
        seq.Append(m_transform.DOLocalMove(m_transform.localPosition + shift, MelriNor.Constants.HINT_ANIMATION1_DURATION).SetEase(Ease.OutSine));
        seq.Append(m_spriteRenderer.DOFade(0.0f, MelriNor.Constants.HINT_ANIMATION2_DURATION).SetEase(Ease.OutSine));
        seq.SetLoops(-1, LoopType.Restart);
        m_activeSequences.Add(seq);
    }

    public void AnimateDepthways()
    {
        KillSequences();
        Color baseColor = m_spriteRenderer.color;
        baseColor.a = 0.0f;
        m_spriteRenderer.color = baseColor;
        // The sprite starts transparent at double size. After a 0.6 second wait, the root shrinks
        // to 1.35 while the sprite fades in to 0.75 alpha. Both then reverse, and the two
        // sequences stay in step because their waits and durations match.
        m_rootTransform.localScale = Vector3.one * 2.0f;
        Sequence seq = DOTween.Sequence();
        seq.PrependInterval(0.6f);
        seq.Append(m_rootTransform.DOScale(1.35f, MelriNor.Constants.HINT_DEPTHWAYS_DURATION).SetEase(Ease.OutSine));
        seq.Append(m_rootTransform.DOScale(2.0f, MelriNor.Constants.HINT_DEPTHWAYS_DURATION).SetEase(Ease.OutSine));
        seq.SetLoops(-1, LoopType.Restart);
        m_activeSequences.Add(seq);
        Sequence seqFade = DOTween.Sequence();
        seqFade.PrependInterval(0.6f);
        seqFade.Append(m_spriteRenderer.DOFade(0.75f, MelriNor.Constants.HINT_DEPTHWAYS_DURATION).SetEase(Ease.OutSine));
        seqFade.Append(m_spriteRenderer.DOFade(0.0f, MelriNor.Constants.HINT_DEPTHWAYS_DURATION).SetEase(Ease.OutSine));
        seqFade.SetLoops(-1, LoopType.Restart);
        m_activeSequences.Add(seqFade);
    }
}
