/*
 * Serializable data for one level asset: grid size and tile types, patrol routes, recorded hint
 * moves per head, and feature settings. EditorMap fills it in Create, SaveDogRoute and SaveHints
 * and reads it back in Load. Tiles are listed in grid order, so each list index equals a tile id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializedDog
{
    public bool m_bPackman;
    /// <summary>
    /// Stays -1 until a start tile is recorded; EditorMap.Load uses the value as a tile index.
    /// </summary>
    public int m_startTileID = -1;
    /// <summary>
    /// Route points stored as grid positions; Load maps each one back to the tile at x * height +
    /// y.
    /// </summary>
    public List<Point2D> m_dogTrajectory = new List<Point2D>();
}

[Serializable]
public class SerializedTile
{
    public TileType m_tileType;
    public Point2D m_position;

    public SerializedTile(TileType tileType, Point2D position)
    {
        m_position = position;
        m_tileType = tileType;
    }
}

[Serializable]
public class SerializedTipMoveData
{
    /// <summary>
    /// Set to the head's list index when saved.
    /// </summary>
    public int m_nHeadID;
    public List<SerializedMoveData> m_data;
}

[Serializable]
public class SerializedMoveData
{
    public int m_nHeadID;
    /// <summary>
    /// The source, destination and teleport fields hold tile ids rather than positions.
    /// </summary>
    public int m_nSource;
    public int m_nDestination;
    public Point2D m_direction;
    public bool m_bUndo;
    public int m_nPreTeleportTile;
    public int m_nTeleportDestination;
    public Point2D m_headPosition;

    public SerializedMoveData()
    {}

    public SerializedMoveData(int nHeadID, Point2D headPosition, int source, int destination, int teleportDestination, int preTeleportID, Point2D direction, bool undo)
    {
        m_nHeadID = nHeadID;
        m_headPosition = headPosition;
        m_nSource = source;
        m_nDestination = destination;
        m_direction = direction;
        m_bUndo = undo;
        m_nTeleportDestination = teleportDestination;
        m_nPreTeleportTile = preTeleportID;
    }

    /// <summary>
    /// Converts an editor move into ids, taking the head id from the head rather than from the
    /// move.
    /// </summary>
    public SerializedMoveData(EditorMoveData moveData, EditorHead head)
    {
        m_nHeadID = head.m_nId;
        m_headPosition = moveData.m_headPosition;
        m_nSource = moveData.m_source.m_nId;
        m_nDestination = moveData.m_destination.m_nId;
        m_direction = moveData.m_direction;
        m_bUndo = moveData.m_bUndo;
        // A move without a teleport tile stores -1 here and in the pre-teleport field.
        m_nTeleportDestination = moveData.m_teleportDestinationTile ? moveData.m_teleportDestinationTile.m_nId : -1;
        m_nPreTeleportTile = moveData.m_preTeleportTile ? moveData.m_preTeleportTile.m_nId : -1;
    }
}

public class LevelObject : ScriptableObject
{
    public int m_nId;
    public Point2D m_size;
    public List<SerializedTile> m_tiles;
    
    public List<SerializedTipMoveData> m_hintsData;
    public List<SerializedDog> m_dogTrajectory;

    /// <Features>
    public bool m_bIsTutorial;
    public bool m_bAllowsDiagonalMovement = false;
    public bool m_bShowReviveWindow = false;
    /// <summary>
    /// Copied into each new level object by EditorMap.Create, together with the revive flag and the
    /// tutorial text and sprites.
    /// </summary>
    public int m_nBombExplodeTime;
    public string m_tutorialText;
    public Sprite m_tutorialSprite;
    public Sprite m_tutorialSecSprite;

    public bool m_bHasHintsEnabled = false;
    /// End of features </Features>
}
