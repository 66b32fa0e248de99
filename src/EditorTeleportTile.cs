/*
 * Tile class used for the Teleport type; if its type changes to anything else, it asks to be
 * replaced by an ordinary tile.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EditorTeleportTile : EditorTile
{
    /// <summary>
    /// Id of the paired teleport, set by EditorMap.StartHintCapture.
    /// </summary>
    public int m_nTargetTileID;

    public override void RefreshVisual()
    {
        if(m_tileConfig.m_eTileType != TileType.Teleport)
            s_onChangeTile(this, s_tileConfigContainer.CreateEditorTile(m_nId, this, m_tileConfig.m_eTileType));
    }

    /// <summary>
    /// A teleport works only until the tile is marked visited.
    /// </summary>
    public bool CanTeleport()
    {
        return !m_bIsVisited;
    }
}
