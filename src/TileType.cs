/// <summary>
/// Kind of a map tile. Level assets store the number and TileConfigContainer indexes its six configs by
/// it, so the order is fixed: append new kinds at the end only.
/// </summary>
public enum TileType
{
	None,
	Simple,
	Start,
	Target,
	Bomb,
	Teleport
}
