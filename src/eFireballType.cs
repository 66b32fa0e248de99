/// <summary>
/// The ball visual a skin uses (TileConfigContainer picks the element by it). Stored in the GameParameters
/// asset: append only.
/// </summary>
public enum eFireballType
{
	eNormal,
	eEyeBall,
	eDiscoBall
}
