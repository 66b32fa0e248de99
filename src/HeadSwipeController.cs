/*
 * Turns Unity EventSystem drag callbacks into swipe events. Each drag step and the release convert
 * the pointer's screen position to a world point through the main camera, then invoke the matching
 * optional delegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class HeadSwipeController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public UnityAction m_onSwipeStart { get; set; }
    public UnityAction<Vector2> m_onSwipe { get; set; }
    public UnityAction<Vector2> m_onSwipeEnded { get; set; }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_onSwipeStart?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Assigning to a Vector2 drops the z of the world point.
        Vector2 dragPositionInWorld = Camera.main.ScreenToWorldPoint(eventData.position);

        m_onSwipe?.Invoke(dragPositionInWorld);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 dragPositionInWorld = Camera.main.ScreenToWorldPoint(eventData.position);

        m_onSwipeEnded?.Invoke(dragPositionInWorld);
    }
}
