// Stand-in for UnityEngine.UI (Unity UI): Graphic, MaskableGraphic, Image, Text, Selectable, Button (state only; nothing is drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color m_color = Color.white;
		public virtual Color color { get => m_color; set => m_color = value; }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : MaskableGraphic
	{
		string m_text = "";
		[NonSerialized] TextGenerator m_generator;
		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public Font font { get; set; }
		public TextGenerator cachedTextGenerator => m_generator ??= new TextGenerator(() => m_text);
	}

	public class Selectable : UIBehaviour
	{
		Image m_image;
		public bool interactable { get; set; } = true;
		// Unity sets the target graphic to the Image on the same object when the Selectable is added.
		public Image image { get => m_image != null ? m_image : m_image = GetComponent<Image>(); set => m_image = value; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		[NonSerialized] ButtonClickedEvent m_onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_onClick; set => m_onClick = value; }
	}
}
