/*
 * Draws an underline Image, created as a child of a Text, beneath characters m_nUnderlineStart to
 * m_nUnderlineEnd, recomputed in Update from the text generator's cursor positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class UndelineText : MonoBehaviour
{
	RectTransform m_textRectTransform;
	TextGenerator m_textGenerator;

	GameObject m_lineGameObject;
	Image m_lineImage;
	RectTransform m_lineRectTransform;
	Text m_text;

	public int m_nUnderlineStart = 0;
	public int m_nUnderlineEnd = 1000;

	int m_nCharCount = 0;
	
	// Use this for initialization
	void Start()
	{
		m_text = GetComponent<Text>();
		m_textRectTransform = gameObject.GetComponent<RectTransform>();
		m_textGenerator = m_text.cachedTextGenerator;

		m_lineGameObject = new GameObject("Underline");
		m_lineImage = m_lineGameObject.AddComponent<Image>();
		m_lineImage.color = m_text.color;
		m_lineRectTransform = m_lineGameObject.GetComponent<RectTransform>();

		m_lineRectTransform.SetParent(transform, false);
		// Both anchors sit on the text's pivot, so anchoredPosition below is an offset from that
		// pivot.
		m_lineRectTransform.anchorMin = m_textRectTransform.pivot;
		m_lineRectTransform.anchorMax = m_textRectTransform.pivot;
	}

	public void Update()
	{
		// Layout is redone only when the character count changes, so a new range or same-length
		// text keeps the old line.
		if (m_nCharCount == m_textGenerator.characterCount)
		{
			return;
		}

		m_nCharCount = m_textGenerator.characterCount;

		if (m_textGenerator.characterCount < 0)
		{
			return;
		}

		UICharInfo[] chars = m_textGenerator.GetCharactersArray();

		if (m_nUnderlineEnd <= m_nUnderlineStart || 
		   m_nUnderlineEnd < 0 ||
		   m_nUnderlineStart < 0 || 
		   chars.Length == 0)
		{
			return;
		}

		// Clamps to the last character, writing back to the public field.
		if (m_nUnderlineEnd >= chars.Length)
		{
			m_nUnderlineEnd = chars.Length - 1;
		}

		float fDiv = 17f;

		UILineInfo[] lines = m_textGenerator.GetLinesArray();

		if (lines.Length < 1)
		{
			return;
		}

		float height = lines[0].height;

		Canvas parentCanvas = gameObject.GetComponentInParent<Canvas>();
		// Dividing by the canvas scale factor converts cursor positions to canvas units. With
		// scaleFactor 2 and cursors at x 40 and 100, the line is centred at 35 and is 30 wide.
		float fPixelsToCanvas = 1 / parentCanvas.scaleFactor;

		m_lineRectTransform.anchoredPosition = new Vector2(fPixelsToCanvas * (chars[m_nUnderlineStart].cursorPos.x + chars[m_nUnderlineEnd].cursorPos.x) / 2, fPixelsToCanvas * (chars[m_nUnderlineStart].cursorPos.y - height));
		m_lineRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fPixelsToCanvas * Mathf.Abs(chars[m_nUnderlineStart].cursorPos.x - chars[m_nUnderlineEnd].cursorPos.x));
		// Thickness is the first line's height divided by 17, without the canvas scaling: a line
		// height of 34 gives 2.
		m_lineRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height / fDiv);
	}
}
