/*
 * Builds hints by comparing each head's stored solution (m_hints) with the moves actually played
 * (m_actualMoves), reading the heads through the map controller given to Initialize. A hint is
 * handed out once per scheduling: ScheduleHintExtraction sets a flag, and GetHint clears it and
 * returns a hint while the service is enabled. The lookup first searches for a head whose played
 * moves leave the solution and proposes an undo there. If no head has left the solution, it
 * proposes the next forward target, extended along the solution while the direction stays the
 * same. Initialize must run before any lookup, since lookups read the controller's heads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result of a hint lookup: the head and tile to point at, where m_bSimpleUndo marks a tap-to-undo
/// hint on that tile rather than a move of the head toward it.
/// </summary>
public class HintData
{
    public int m_nHeadID = 0;
    public int m_nTargetTileID = 0; // The target place to go in sequence, if more steps
    public bool m_bSimpleUndo = false;
    public HintData()
    {
    }

    public HintData(int headID, int targetTileID, bool simpleUndo)
    {
        m_nHeadID = headID;
        m_nTargetTileID = targetTileID;
        m_bSimpleUndo = simpleUndo;
    }
}

public class HintService
{
    public bool m_bEnabled = false;
    public bool m_bHintRightsAcquired = false;

    private bool m_bScheduled = false;
    public bool m_bTutorial = false;
    private MapController m_mapController;

    public bool ReadyToProvide { get { return m_bEnabled && m_bScheduled; } }

    public void Initialize(bool bTutorial, MapController mapController)
    {
        m_mapController = mapController;
        // All three flags take the same passed value.
        m_bHintRightsAcquired = m_bEnabled = m_bTutorial = bTutorial;
    }

    public void Disable()
    {
        m_bEnabled = false;
    }

    public void SwitchEnabled()
    {
        m_bEnabled = !m_bEnabled;
    }

    // Schedule extraction of a hint, to be done when a current controller finished a move
    public void ScheduleHintExtraction()
    {
        m_bScheduled = true;
    }

    /// <summary>
    /// Consumes the schedule flag, so a second call without a new ScheduleHintExtraction returns
    /// null.
    /// </summary>
    public HintData GetHint()
    {
        if (m_bEnabled && m_bScheduled)
        {
            m_bScheduled = false;
            return GetNextHint();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Undo hints take priority over forward hints; null means no head has left its solution and
    /// every head has played all of it.
    /// </summary>
    public HintData GetNextHint(bool explicitTutorial = false)
    {
        HintData nextHint = null;
        if ((nextHint = ValidateCurrentMoves()) != null)
        {
            return nextHint;
        }
        if ((nextHint = FindNextMoves(explicitTutorial)) != null)
        {
            return nextHint;
        }
        return nextHint; // Is null
    }

    private HintData ValidateCurrentMoves()
    {
        HintData validationHint = null;
        foreach (Head currentHead in m_mapController.m_heads)
        {
            if ((validationHint = ValidateOneTipMoves(currentHead)) != null)
            {
                return validationHint;
            }
        }
        return validationHint;
    }

    /// <summary>
    /// Walks the played moves in order and stops at the first one with no solution step at that
    /// index, or with a different destination tile than the solution, then points at that move's
    /// source as the undo target. Example: solution destinations 4,5,9 and played 4,7 stop at index
    /// 1 and name the source of played move 1.
    /// </summary>
    private HintData ValidateOneTipMoves(Head head)
    {
        List<MoveData> playedMoves = head.m_actualMoves;
        List<MoveData> hintMoves = head.m_hints;

        for (int nCurrentMove = 0; nCurrentMove < playedMoves.Count; nCurrentMove++)
        {
            if (hintMoves.Count < nCurrentMove + 1 ||
                playedMoves[nCurrentMove].m_destination.m_nId != hintMoves[nCurrentMove].m_destination.m_nId)
            {
                foreach (Head otherHead in m_mapController.m_heads)
                {
                    // When a head already sits on that source tile, tapping it would undo nothing,
                    // so the hint steps back one move; at move 0 it names that move's destination.
                    if (otherHead.m_attachedToTile.m_position == playedMoves[nCurrentMove].m_source.m_position)
                    {
                        if (nCurrentMove == 0)
                            return new HintData(head.m_nId, playedMoves[0].m_destination.m_nId, true);
                        nCurrentMove--; // go back one move, to avoid a futile undo
                        break;
                    }
                }

                // After the step back this names the source of the previous played move instead.
                return new HintData(head.m_nId, playedMoves[nCurrentMove].m_source.m_nId, true);
            }
        }
        return null;

    }

    private HintData FindNextMoves(bool explicitTutorial)
    {
        foreach (Head currentHead in m_mapController.m_heads)
        {
            HintData headHint = FindOneTipMove(currentHead, explicitTutorial);
            if (headHint != null)
            {
                return headHint;
            }
        }
        return null;
    }

    /// <summary>
    /// Proposes a forward target starting from the first unplayed solution step and skipping ahead
    /// while the direction holds, so one hint covers a straight run.
    /// </summary>
    private HintData FindOneTipMove(Head head, bool explicitTutorial)
    {
        List<MoveData> playedMoves = head.m_actualMoves;
        List<MoveData> hintMoves = head.m_hints;

        // Validation runs first in GetNextHint, so here the played moves are a matching prefix of
        // the solution, and equal counts mean nothing is left to play.
        if (playedMoves.Count == hintMoves.Count)
        {
            return null;
        }
        // Force the tutorial to give a certain move
        if (explicitTutorial)
        {
            // At 0 or 3 played moves the hint names the destination of solution step played+1,
            // which needs at least played+2 solution steps.
            if (playedMoves.Count == 0 || playedMoves.Count == 3)
            {
                return new HintData(head.m_nId, hintMoves[playedMoves.Count + 1].m_destination.m_nId, false);
            }
        }
        Point2D direction = hintMoves[playedMoves.Count].m_direction;
        int toMove = playedMoves.Count;
        // Example: directions R,R,U from index 0 stop at toMove 2 and name step 1's destination; a
        // teleport as the source of any step after the first also ends the run.
        for (; toMove < hintMoves.Count; toMove++)
        {
            // Direction changed
            // or next tile is a teleport
            if (direction != hintMoves[toMove].m_direction ||
                (toMove != playedMoves.Count && hintMoves[toMove].m_source.GetType() == typeof(TileTeleportController)))
            {
                return new HintData(head.m_nId, hintMoves[toMove - 1].m_destination.m_nId, false);
            }
        }
        // The loop ran to the end of the solution without a break in direction, so the last step's
        // destination is the target.
        if (toMove != playedMoves.Count) // Last move was reached
        {
            return new HintData(head.m_nId, hintMoves[hintMoves.Count - 1].m_destination.m_nId, false);
        }
        else
        {
            return new HintData(head.m_nId, hintMoves[playedMoves.Count].m_destination.m_nId, false);
        }

    }
}
