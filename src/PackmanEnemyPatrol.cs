/*
 * A patrolling enemy that marks the tile it stands on as visited by a patrol, turns its sprite to
 * face its current move and blinks between open and closed mouth sprites. On each move it clears
 * the mark on the tile it held, lets the base class move it, and then, unless disabled, turns to
 * the new direction and marks the tile in m_previouslyVisited. One fixed update later it makes the
 * head drop moves from that tile and resets the tile to unvisited. A keep-moving result becomes
 * on-a-target when that tile is a target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PackmanEnemyPatrol : EnemyPatrol
{
	public Sprite m_mouthOpened;
	public Sprite m_mouthClosed;

    public override void Initialize(List<TileController> moves, TileController startTile)
    {
        base.Initialize(moves, startTile);
        m_previouslyVisited.SetVisitedByAPatrol(true);

        SetMouthRotation();
    }

    protected override void StartIdleAnim()
    {
        // Each half fades to 0.1 in 0.01s, swaps the sprite while nearly invisible, fades back and
        // holds for 0.2s, so one cycle lasts about 0.44s and loops forever.
        m_idleSequence = DOTween.Sequence();
        m_idleSequence.Append(m_baseSprite.DOFade(0.1f, 0.01f).SetEase(Ease.Linear));
        m_idleSequence.AppendCallback(CloseMouth);
        m_idleSequence.Append(m_baseSprite.DOFade(1.0f, 0.01f).SetEase(Ease.Linear));
        m_idleSequence.AppendInterval(0.2f);

        m_idleSequence.Append(m_baseSprite.DOFade(0.1f, 0.01f).SetEase(Ease.Linear));
        m_idleSequence.AppendCallback(OpenMouth);
        m_idleSequence.Append(m_baseSprite.DOFade(1.0f, 0.01f).SetEase(Ease.Linear));
        m_idleSequence.AppendInterval(0.2f);

        m_idleSequence.SetLoops(-1);
    }

    public override void OnReload()
    {
        base.OnReload();
        SetMouthRotation();
    }

    private void CloseMouth()
    {
        m_baseSprite.sprite = m_mouthClosed;
    }

    private void OpenMouth()
    {
        m_baseSprite.sprite = m_mouthOpened;
    }

    public override eEnemyState OnMoveTo(TileController destination, TileController source, Head head, bool bConnectionEstablished = true)
    {
        // The tile is marked again after the base call, so the old mark is cleared first.
        m_previouslyVisited.SetVisitedByAPatrol(false);
        eEnemyState enemyState = base.OnMoveTo(destination, source, head, bConnectionEstablished);

        if (!m_bDisable)
        {
            SetMouthRotation();
            m_previouslyVisited.SetVisitedByAPatrol(true);
            StartCoroutine(UnvisitCurrentTile(m_previouslyVisited, head));

            // Only a keep-moving result is upgraded; any other state from the base class passes
            // through unchanged.
            if (enemyState == eEnemyState.eKeepMoving &&
                m_previouslyVisited.IsTarget())
            {
                return eEnemyState.eOnATarget;
            }
        }

        return enemyState;
    }

    private void SetMouthRotation()
    {
        // This is the vector from the current move's source tile to its destination tile.
        Point2D direction = (m_moves[m_nCurrentMove]).m_destinationTile.m_position - 
            (m_moves[m_nCurrentMove]).m_sourceTile.m_position;

        // A non-loopable patrol walking back along its moves travels from destination to source,
        // so the vector is flipped; for example, with source (1,1) and destination (2,1) it
        // becomes (-1,0).
        if (!m_bLoopable &&
            m_bGoBack)
        {
            direction = (m_moves[m_nCurrentMove]).m_sourceTile.m_position -
            (m_moves[m_nCurrentMove]).m_destinationTile.m_position;
        }

        float fAngle = 0;

        // A zero vector has no direction, so the angle stays at 0.
        if (!direction.Equals(Point2D.zero))
        {
            switch (direction.ToDirection())
            {
                case Direction.Down:
                    {
                        fAngle = -90;
                        break;
                    }

                case Direction.Left:
                    {
                        fAngle = 180;
                        break;
                    }

                case Direction.Right:
                    {
                        fAngle = 0;
                        break;
                    }

                case Direction.Up:
                    {
                        fAngle = 90;
                        break;
                    }          
            }
        }
        
        m_baseTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, fAngle));
	}

    // Since the packman goes and comes back, we need to do an additional visit 
    IEnumerator UnvisitCurrentTile(TileController destination, Head head)
    {
        // The reset waits for the next physics step, so it runs after the current move handling
        // and not inside it.
        yield return new WaitForFixedUpdate();

        // Moves from the tile are invalidated before the tile goes back to unvisited and loses its
        // connections.
        head.InvalidateMovesFrom(destination);
        destination.GoToUnvisitedState();
        destination.DeactivateAllConnections();
    }

}
