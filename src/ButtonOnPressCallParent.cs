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
		m_button.onClick.RemoveAllListeners();
		if (onPress != null)
			m_button.onClick.AddListener(onPress);
	}

	public void DisableInteraction()
	{
		m_button.interactable = false;
	}
}
