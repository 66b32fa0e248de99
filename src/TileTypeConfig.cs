/*
 * Serializable per-type tile settings: the type, its normal sprite and its lit sprite.
 */
using UnityEngine;

[System.Serializable]
public class TileTypeConfig
{
    public Sprite m_sprite;
    public TileType m_eTileType;
    public Sprite m_spriteLit;
}
