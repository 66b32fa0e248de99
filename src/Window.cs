using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Base of every popup window. A window builds its own children in code (texts, images, buttons)
/// and closes through WindowManager. A button that closes the window hides it first and only then
/// calls its callback, so a callback may open the next window.
/// </summary>
public class Window : MonoBehaviour
{
	// Called when the window is dismissed without a choice (Escape / StaticHideTopMostWindow).
	protected UnityAction m_onClose;

	private bool m_bClosed;

	public bool IsClosed { get { return m_bClosed; } }

	/// <summary>
	/// A text child showing a localization key; with a value, the key's %d or %s is replaced by it.
	/// </summary>
	protected TextLocalization AddText(Transform parent, string strName, string strKey, string strValue = null)
	{
		var go = new GameObject(strName);
		go.transform.SetParent(parent, false);
		go.AddComponent<Text>();

		TextLocalization text;
		if (strValue != null)
		{
			var withArguments = go.AddComponent<TextLocalizationWithArguments>();
			withArguments.m_value = strValue;
			text = withArguments;
		}
		else
			text = go.AddComponent<TextLocalization>();

		text.m_strKey = strKey;
		return text;
	}

	protected TextLocalization AddText(string strName, string strKey, string strValue = null)
	{
		return AddText(transform, strName, strKey, strValue);
	}

	/// <summary>
	/// A button child with a "Label" text child. onPress may be null (a listener is added later).
	/// </summary>
	protected Button AddButton(string strName, string strLabelKey, UnityAction onPress, string strLabelValue = null)
	{
		var go = new GameObject(strName);
		go.transform.SetParent(transform, false);
		var button = go.AddComponent<Button>();
		AddText(go.transform, "Label", strLabelKey, strLabelValue);

		if (onPress != null)
			button.onClick.AddListener(onPress);

		return button;
	}

	protected Image AddImage(string strName, Sprite sprite)
	{
		var go = new GameObject(strName);
		go.transform.SetParent(transform, false);
		var image = go.AddComponent<Image>();
		image.sprite = sprite;
		return image;
	}

	/// <summary>
	/// Hides the window, then calls the callback. Only the first close of a window calls back.
	/// </summary>
	protected void Close(UnityAction onDone)
	{
		if (m_bClosed)
			return;

		WindowManager.Hide(this);

		if (onDone != null)
			onDone();
	}

	public void MarkClosed()
	{
		m_bClosed = true;
	}

	/// <summary>
	/// Dismissal without a choice: closes and calls the window's close callback, so a start-up
	/// chain waiting on it goes on.
	/// </summary>
	public virtual void OnBackPressed()
	{
		Close(m_onClose);
	}
}
