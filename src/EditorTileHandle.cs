/*
 * Forwards pointer presses on a tile to its EditorTile: a left click steps the type forward, a
 * right click steps it backward, and other buttons only log.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EditorTileHandle : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private EditorTile m_editorTile;

    public void OnPointerDown (PointerEventData eventData)
    {
        Debug.Log("On pressed " + m_editorTile.name);

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            m_editorTile.OnChangeType(true);
        }
        else if(eventData.button == PointerEventData.InputButton.Right)
        {
            m_editorTile.OnChangeType(false);
        }
    }
}
