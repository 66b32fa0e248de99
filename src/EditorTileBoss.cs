/*
 * Tile whose visual never changes, because RefreshVisual is empty.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EditorTileBoss : EditorTile
{
    public override void RefreshVisual()
    {}
}
