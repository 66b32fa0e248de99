using UnityEngine.Events;

/// <summary>
/// Asks for data-processing consent. Either answer stores the choice and that the question was
/// shown, then closes. Dismissing it stores nothing, so it is asked again at the next launch.
/// </summary>
public class GDPRWindow : Window
{
	public void Initialize(UnityAction onClose)
	{
		m_onClose = onClose;
		AddText("Message", "GDPR_MESSAGE");
		AddButton("Accept", "ACCEPT", () => Answer(true));
		AddButton("Decline", "DECLINE", () => Answer(false));
	}

	private void Answer(bool bAccepted)
	{
		PlayerSave save = GameplayInfo.Instance.m_save;
		save.m_bIsGDPRAccepted = bAccepted;
		save.m_bIsGDPRShown = true;

		Close(m_onClose);
	}
}
