/*
 * Tile class used for the Target type; if its type changes to anything else, it asks to be
 * replaced by an ordinary tile.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EditorTileHeart : EditorTile
{
    public override void RefreshVisual()
    {
        if(m_tileConfig.m_eTileType != TileType.Target)
            s_onChangeTile(this, s_tileConfigContainer.CreateEditorTile(m_nId, this, m_tileConfig.m_eTileType));
    }
}
