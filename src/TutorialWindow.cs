using UnityEngine;

/// <summary>
/// The level's tutorial text and pictures. It does not block play: the level starts behind it and
/// MapController hides it once the player moves.
/// </summary>
public class TutorialWindow : Window
{
	public void Initialize(string strText, Sprite sprite, Sprite secSprite)
	{
		AddText("Message", strText);

		if (sprite != null)
			AddImage("Image", sprite);
		if (secSprite != null)
			AddImage("SecImage", secSprite);

		AddButton("Close", "close", () => Close(null));
	}
}
