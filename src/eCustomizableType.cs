/// <summary>
/// What a shop element customizes: the ball or the background theme. Stored in the GameParameters asset:
/// append only.
/// </summary>
public enum eCustomizableType
{
	eBalls,
	eTheme
}
