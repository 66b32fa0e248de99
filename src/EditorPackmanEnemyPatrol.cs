/*
 * Packman patrol: each tile it moves onto is redrawn and loses all its connection markers.
 */
using UnityEngine;

public class EditorPackmanEnemyPatrol : EditorEnemyPatrol
{
    protected override void OnPatrolMoved(EditorTile tile)
    {
        tile.RefreshVisual();
        tile.DeactivateConnections();
    }
}
