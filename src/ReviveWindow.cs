using UnityEngine.Events;

/// <summary>
/// Offered after a failure on levels that ask for it: "Revive" calls onRevive, "Decline" reloads.
/// </summary>
public class ReviveWindow : Window
{
	public void Initialize(UnityAction onReload, UnityAction onRevive)
	{
		m_onClose = onReload;
		AddText("Message", "REVIVE_MESSAGE");
		AddButton("Revive", "REVIVE", () => Close(onRevive));
		AddButton("Decline", "NO", () => Close(onReload));
	}
}
