using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that hands its press to the callback it is given (null leaves it without one).
/// </summary>
public class ButtonOnPressCallParent : MonoBehaviour
{
	public Button m_button;

	public void Initialize(UnityAction onPress)
	{
		Wire(m_button, onPress);
	}

	/// <summary>
	/// Hands a button's press to onPress alone (none when null); a missing button is left alone.
	/// </summary>
	public static void Wire(Button button, UnityAction onPress)
	{
		if (button == null)
			return;

		button.onClick.RemoveAllListeners();
		if (onPress != null)
			button.onClick.AddListener(onPress);
	}

	public void DisableInteraction()
	{
		m_button.interactable = false;
	}
}
