using UnityEngine;

/// <summary>
/// One patrol step, from a source tile to a destination tile.
/// </summary>
public class EnemmyPatrolMoveData
{
    public TileController m_sourceTile;
    public TileController m_destinationTile;

    public EnemmyPatrolMoveData(TileController source, TileController destination)
    {
        m_sourceTile = source;
        m_destinationTile = destination;
    }
}
