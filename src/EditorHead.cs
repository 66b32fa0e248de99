/*
 * Moves a player head between EditorTile objects in the editor and records each step as an
 * EditorMoveData in m_moves. GoToMovedState draws the trail connection from the previous tile. It
 * then either teleports, fading the head out, jumping it to the target tile and fading it back in,
 * or tweens the head to the new tile. OnReset walks the head back to the first recorded source and
 * resets the recorded connections from newest to oldest.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recorded step. The two teleport fields are filled only when the step ended in a teleport,
/// and m_headPosition is then the target tile's grid position.
/// </summary>
public class EditorMoveData
{
    public EditorTile m_source;
    public EditorTile m_destination;
    public Point2D m_direction;
    public Point2D m_headPosition;
    public bool m_bUndo;

    public EditorTile m_preTeleportTile;
    public EditorTile m_teleportDestinationTile;
}

public class EditorHead : MonoBehaviour
{
    public List<EditorMoveData> m_moves = new List<EditorMoveData>();
    public SpriteRenderer m_headImage;
    [HideInInspector] 
    public Transform m_transform;
    [HideInInspector]
    public int m_nId;
    [HideInInspector]
    public EditorTile m_attachedToTile;

    bool m_bIsHeadMoving = false;
    TileConnection m_currentTrail;
    Vector2 m_offsetVector;

    public void Initialize(int nHeadID, Vector2 offset, EditorTile attachTo)
    {
        m_nId = nHeadID;
        m_attachedToTile = attachTo;
        m_offsetVector = offset;
        OnHeadDeselected();
        m_transform = GetComponent<Transform>();
    }

    /// <summary>
    /// Kills any running tween first, so a new move does not compete with an earlier one still in
    /// flight.
    /// </summary>
    private void SnapEndMovement()
    {
        m_transform.DOKill();
        m_transform.DOMove(m_attachedToTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
    }

    /// <summary>
    /// GoToMovedState appends one more record itself. The loop reads Count afterwards, so it
    /// removes that record too and m_moves ends empty.
    /// </summary>
    public void OnReset()
    {
        if (m_moves.Count > 0)
        {
            GoToMovedState(m_moves[0].m_source);
            for (int i = m_moves.Count - 1;i >= 0 ;--i)
            {
                var move = m_moves[i];
                move.m_source.ResetConnectionInDir(true, move.m_direction);
                m_moves.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Projects the pointer offset onto the direction scaled by m_offsetVector. For example,
    /// direction (1,0), offset (1,1) and movement (0.6,0.8) give length 1 at 53.13 degrees; cos is
    /// 0.6, so the result is (0.6,0).
    /// </summary>
    Vector2 GetMovementVector(Vector2 pos, Vector2 tilePosition, Point2D direction)
    {
        var overlayMovement = new Vector2(direction.x * m_offsetVector.x, direction.y * m_offsetVector.y);
        var movementVector = pos - tilePosition;
        var hypotenuse = movementVector.magnitude;
        var angle = Vector2.Angle(movementVector, overlayMovement);
        var projectedLength = hypotenuse * Mathf.Cos(angle * Mathf.Deg2Rad);

        return Vector2.ClampMagnitude(overlayMovement, projectedLength);
    }

    public void OnHeadSelected()
    {
        m_headImage.color = Color.green;
    }

    public void OnHeadDeselected()
    {
        m_headImage.color = Color.blue;
    }

    public void GoToMovedState(EditorTile moveTo)
    {
        var previousTile = m_attachedToTile;
        m_attachedToTile = moveTo;
        var source = previousTile.m_boxCollider.transform.position;
        var moveDirection = Point2D.QuantifyVector(source, m_attachedToTile.transform.position, typeof(Direction));
        var overallMovementVector = GetMovementVector(moveTo.m_boxCollider.transform.position, source, moveDirection);

        m_currentTrail = previousTile.GetConnectionInDir(moveDirection, true);
        // The trail length is kept between 0 and 1.
        m_currentTrail.SetSizeHeight(Mathf.Clamp(overallMovementVector.magnitude, 0, 1));
        m_currentTrail.transform.rotation = Quaternion.Euler(0, 0, -Point2D.GetVectorAngle(overallMovementVector));
        // Exceptions
        if (moveTo.GetType() == typeof (EditorTeleportTile) && ((EditorTeleportTile) moveTo).CanTeleport())
        {
            var moveData = new EditorMoveData();
            moveData.m_source = previousTile;
            moveData.m_destination = m_attachedToTile;
            moveData.m_direction = moveDirection;
            var teleportTile = (EditorTeleportTile) moveTo;
            // The head ends on the teleport's target, looked up by id on the map singleton, while
            // the record keeps both tiles.
            m_attachedToTile = Singleton<EditorMap>.Instance.GetTile(teleportTile.m_nTargetTileID);

            moveData.m_headPosition = m_attachedToTile.m_position;
            moveData.m_preTeleportTile = teleportTile;
            moveData.m_teleportDestinationTile = m_attachedToTile;

            m_moves.Add(moveData);

            m_headImage.DOFade(0, MelriNor.Constants.TIP_TELEPORT_DURATION).OnComplete(() =>
            {
                this.transform.position = m_attachedToTile.transform.position;
            });

            // Delayed by the fade-out duration, so the fade-in begins as the jump happens.
            m_headImage.DOFade(1, MelriNor.Constants.TIP_TELEPORT_DURATION).SetDelay(MelriNor.Constants.TIP_TELEPORT_DURATION);

            m_attachedToTile.Visit(true);
        }
        else
        {
            Debug.Log("GoToMovedState attachedTo " + m_attachedToTile.name);
            var moveData = new EditorMoveData();
            moveData.m_source = previousTile;
            moveData.m_destination = m_attachedToTile;
            moveData.m_direction = moveDirection;
            moveData.m_headPosition = m_attachedToTile.m_position;

            m_moves.Add(moveData);

            SnapEndMovement();
        }
    }
}
