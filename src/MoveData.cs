using UnityEngine;


/// <summary>
/// Describes one swipe: the tile it starts from, the swipe direction, where it lands, the head
/// position and any teleports used.
/// </summary>
public class MoveData
{
    public TileController m_source;                     // Tile from where we are swiping towards the m_direction
    public TileController m_destination;                // Tile where we are landing after swipe
                                                        // It can change if we are swiping towards a m_directiont that has tiles independed of our path
    
    public Point2D      m_direction;                    // Direction towards we swipe
    public Point2D      m_headPosition;                 // Head position. 

    public bool         m_bUndo;

    public TileTeleportController m_preTeleport;
    public TileTeleportController m_destinationTeleport;

    public MoveData()
    {
    }
}
