/*
 * Unity UI components that fill a Text from a localization key at Start. They apply the service
 * font when one is set and turn escapes such as \n into characters with Regex.Unescape. The
 * subclass also puts one value in place of a %d or %s placeholder.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalization : MonoBehaviour {
    protected Text m_text;
	public string m_strKey;

	protected void Start() {
        m_text = GetComponent<Text>();
        
        if (LocalizationService.font != null) {
            m_text.font = LocalizationService.font;
        }

		m_text.text = Regex.Unescape(LocalizationService.GetLocalization(m_strKey));
	}

	/// <summary>
	/// Before Start runs, m_text is null, so this only stores the key and Start renders it later.
	/// </summary>
	public virtual void SetString(string str) {
		m_strKey = str;
		if (m_text != null) { 
			m_text.text = Regex.Unescape(LocalizationService.GetLocalization(str));
		}
	}
}

[RequireComponent(typeof(Text))]
public class TextLocalizationWithArguments : TextLocalization {

	[HideInInspector]
	public string m_value;

    protected void Start()
    {
        base.Start();
        UpdateLocalizedText();
    }

    /// <summary>
    /// Only %s is replaced here; a %d stays until UpdateLocalizedText runs.
    /// </summary>
    public override void SetString(string str) {
		m_strKey = str;

		if (m_text != null) {
			string strValue = Regex.Unescape(LocalizationService.GetLocalization(str));
			if (strValue.Contains("%s")) {
				strValue = strValue.Replace("%s", m_value);
			}

			m_text.text = strValue;
		}
	}

	/// <summary>
	/// It works on the text already shown, preferring %d over %s. Once a placeholder is replaced it
	/// is gone, so a new m_value needs SetString first. An empty m_value leaves the text unchanged.
	/// </summary>
	public void UpdateLocalizedText()	{
		if (m_text != null && m_value != string.Empty) {
			string strText = m_text.text;
			if (strText.Contains("%d")) {
				strText = strText.Replace("%d", m_value);
			} else if (strText.Contains("%s")) {
				strText = strText.Replace("%s", m_value);
			}
			m_text.text = strText;
		}
	}
}
