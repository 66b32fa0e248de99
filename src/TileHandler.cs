/*
 * Forwards pointer presses on this object to the linked tile, logging the tile's name first.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TileHandler : MonoBehaviour, IPointerDownHandler {
    [SerializeField]
    private TileController m_gameTile;

    public void OnPointerDown(PointerEventData eventData) {
		Debug.Log("On pressed " + m_gameTile.name);
		m_gameTile.OnUserTapped();
	}
}
