using UnityEngine.Events;

/// <summary>
/// A newly unlocked ball: its icon, "Use" (equips it) and "Close". onClose may be null.
/// </summary>
public class UnlockBallWindow : Window
{
	public void Initialize(UnityAction onClose, CustomizableShopElement element)
	{
		m_onClose = onClose;

		AddText("Message", "UNLOCK_BALL_MESSAGE");
		AddImage("Image", element.m_shopElementIcon);
		AddButton("Use", "USE", () => Close(() =>
		{
			GameplayInfo.Instance.OnChangeCurrentSkin(element.m_nID);
			if (onClose != null)
				onClose();
		}));
		AddButton("Close", "close", () => Close(m_onClose));
	}
}
