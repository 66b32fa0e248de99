using UnityEngine.Events;

/// <summary>
/// A message with up to two buttons: "Close" (shown when bShowClose; its label is strButtonKey, or
/// "NO" when null) calls onAction, and "Yes" (shown when bShowYes) calls onOtherAction.
/// The message's %d or %s is replaced by strMessageValue when one is given.
/// </summary>
public class MessageWindow : Window
{
	public TextLocalization m_messageText;

	public void Initialize(string strMessageKey, bool bShowClose, bool bShowYes, UnityAction onAction, string strButtonKey, UnityAction onOtherAction, string strMessageValue = null)
	{
		m_onClose = onAction;
		m_messageText = AddText("Message", strMessageKey, strMessageValue);

		if (bShowClose)
			AddButton("Close", strButtonKey ?? "NO", () => Close(onAction));

		if (bShowYes)
			AddButton("Yes", "YES", () => Close(onOtherAction));
	}
}
