/*
 * Edits and plays back an enemy patrol route: m_moves holds EditorTile objects in order, and the
 * head transform is tweened to whichever tile is current. AttachTo starts a route, OnMoveTo
 * appends tiles and stretches the connection between consecutive ones, and the list overload of
 * Initialize rebuilds a saved route the same way. StartPlay picks the starting index and whether
 * the route loops, and each MoveToNextPatrolPoint call then advances one step. Initialize must run
 * first, because it caches the transform that every other method moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class EditorEnemyPatrol : MonoBehaviour
{
    public HeadSwipeController m_swipeController;
    public Transform m_inputCollider;
    [HideInInspector]
    public EditorTile m_attachedToTile;
    [HideInInspector]
    public EditorTile m_previousTile;

    Transform m_actualHeadTransform;

    public List<EditorTile> m_moves = new List<EditorTile>();

    EditorTile m_startTile;

    public static EditorMap s_editorMap;

    int m_nCurrentMove = 0;
    /// <summary>
    /// Set in StartPlay when the first and last entries are the same tile; it selects cycling over
    /// walking back and forth.
    /// </summary>
    bool m_bLoopable;
    bool m_bGoBack = false;

    Vector2 m_scale { get; set; }

    public void Initialize(EditorTile attachedTo)
    {
        m_actualHeadTransform = GetComponent<Transform>();
        m_swipeController.m_onSwipeStart += OnInputStarted;
        m_swipeController.m_onSwipe += OnInputMoving;
        m_swipeController.m_onSwipeEnded += OnInputEnded;
        AttachTo(attachedTo);
    }

    /// <summary>
    /// Needs at least one tile. The single-tile Initialize clears m_moves, then the head is placed
    /// on moves[0] at once.
    /// </summary>
    public void Initialize(List<EditorTile> moves, EditorTile startTile)
    {
        m_startTile = startTile;
        Initialize(startTile);
        m_actualHeadTransform.position = moves[0].transform.position;

        m_moves.Clear();
        for (int i = 0; i < moves.Count - 1; i++)
        {
            var source = moves[i];
            var destination = moves[i + 1];
            var headPosVector = (Vector2) (destination.m_boxCollider.transform.position - source.m_boxCollider.transform.position);
            var connection = source.GetConnectionInDir(Point2D.QuantifyVector(source.transform.localPosition, destination.transform.localPosition, typeof(Direction)), false);
            // World distance divided by the parent's x scale gives local units, plus a 0.05
            // overlap: tiles 1.5 world units apart under a parent scaled 1.5 give a height of
            // 1.05.
            connection.SetSizeHeight(headPosVector.magnitude / transform.parent.localScale.x + 0.05f);
            connection.transform.rotation = Quaternion.Euler(0, 0, -Point2D.GetVectorAngle(headPosVector));
            m_moves.Add(source);
        }
        // The loop adds only each segment's source, so the final tile is appended here.
        m_moves.Add(moves[moves.Count - 1]);
    }

    public void SetStartPoint(EditorTile start)
    {
        m_startTile = start;
        m_actualHeadTransform.DOMove(m_startTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    public void ActivateInput(bool bActivate)
    {
        m_inputCollider.GetComponent<BoxCollider2D>().enabled = bActivate;
    }

    public int GetStartPoint()
    {
        if (m_startTile != null)
            return m_startTile.m_nId;

        return m_moves[0].m_nId;
    }

    /// <summary>
    /// Makes this tile the route's only entry; connections drawn earlier stay active, unlike in
    /// OnReset.
    /// </summary>
    public void AttachTo(EditorTile tile)
    {
        m_moves.Clear();
        m_moves.Insert(0, tile);
        m_attachedToTile = tile;
        m_actualHeadTransform.DOMove(m_attachedToTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    /// <summary>
    /// If the start tile appears twice, the last match wins; if it is absent, m_nCurrentMove keeps
    /// its previous value.
    /// </summary>
    public void OnResetMovement()
    {
        for (int i = 0; i < m_moves.Count; ++i)
        {
            if (m_moves[i] == m_startTile) m_nCurrentMove = i;
        }
        m_actualHeadTransform.DOMove(m_moves[m_nCurrentMove].transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    public void OnReset()
    {
        m_attachedToTile = m_moves[0];
        m_actualHeadTransform.DOMove(m_attachedToTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
        for (int i = 0; i < m_moves.Count; ++i)
        {
            m_moves[i].DeactivateConnections();
        }
        m_moves.Clear();
        m_moves.Add(m_attachedToTile);
    }
    
    void OnInputStarted()
    {
        s_editorMap.OnDogSelected(this);
    }

    void OnInputMoving(Vector2 pos)
    {
    }

    void OnInputEnded(Vector2 pos)
    {
        Debug.Log("OnInputEnded");
    }

    /// <summary>
    /// Caches the parent scale on first use and retries while the cache is still zero; converting
    /// to Vector2 drops z.
    /// </summary>
    void FetchScale()
    {
        if (m_scale == Vector2.zero)
        {
            m_scale = new Vector3(transform.parent.localScale.x, transform.parent.localScale.y, transform.parent.localScale.z);
        }
    }

    public void OnMoveTo(EditorTile tile)
    {
        FetchScale();
        m_moves.Add(tile);
        // The grid offset, not the world vector, selects which connection of the current tile to
        // stretch.
        var tileOffset = new Point2D(tile.m_position.x - m_attachedToTile.m_position.x, tile.m_position.y - m_attachedToTile.m_position.y);
        var headPosVector = (Vector2) (tile.m_boxCollider.transform.position - m_attachedToTile.m_boxCollider.transform.position);
        var connection = m_attachedToTile.GetConnectionInDir(tileOffset, false);
        connection.SetSizeHeight(headPosVector.magnitude / m_scale.x + 0.05f);
        connection.transform.rotation = Quaternion.Euler(0, 0, -Point2D.GetVectorAngle(headPosVector));
        m_attachedToTile = tile;
        m_actualHeadTransform.DOMove(m_attachedToTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    public void StartPlay()
    {
        for (int i = 0; i < m_moves.Count; ++i)
        {
            if (m_moves[i] == m_startTile) m_nCurrentMove = i;
        }

        m_bLoopable = m_moves[0] == m_moves[m_moves.Count - 1];

        m_actualHeadTransform.DOMove(m_moves[m_nCurrentMove].transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    /// <summary>
    /// Hook for subclasses, given the chosen tile before the tween starts.
    /// </summary>
    protected virtual void OnPatrolMoved(EditorTile tile)
    {
    }

    /// <summary>
    /// Looping: with A, B, C, A, index 3 wraps to 1, not 0, because index 0 repeats the tile at
    /// index 3. Otherwise, with A, B, C the index runs 0, 1, 2, 1, 0, 1 and turns one tile in at
    /// each end, which needs at least two tiles.
    /// </summary>
    public void MoveToNextPatrolPoint()
    {
        EditorTile tile = null;

        if (m_bLoopable)
        {
            if ((m_nCurrentMove + 1) % m_moves.Count == 0)
            {
                m_nCurrentMove = 1;
            }
            else
            {
                m_nCurrentMove = (m_nCurrentMove + 1) % m_moves.Count;
            }
            tile = m_moves[m_nCurrentMove];
        }
        else
        {
            if (m_bGoBack)
            {
                --m_nCurrentMove;
                if (m_nCurrentMove < 0)
                {
                    m_bGoBack = false;
                    m_nCurrentMove = 1;
                }
                tile = m_moves[m_nCurrentMove];
            }
            else
            {
                ++m_nCurrentMove;
                if (m_nCurrentMove == m_moves.Count)
                {
                    m_bGoBack = true;
                    m_nCurrentMove -= 2;
                }
                tile = m_moves[m_nCurrentMove];
            }
        }

        OnPatrolMoved(tile);

        m_actualHeadTransform.DOMove(tile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }
}
