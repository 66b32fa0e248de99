// Stand-in for UnityEngine.Canvas, TextGenerator, UICharInfo and UILineInfo (Unity engine): UI root and text layout info (no geometry).
using System;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1;
		public int sortingOrder { get; set; }
	}

	public struct UICharInfo
	{
		public Vector2 cursorPos;
	}

	public struct UILineInfo
	{
		public int startCharIdx;
		public int height;
	}

	public class TextGenerator
	{
		readonly Func<string> m_text;
		public TextGenerator() : this(() => "") { }
		internal TextGenerator(Func<string> text) => m_text = text;

		public int characterCount => (m_text() ?? "").Length;
		/// <summary>
		/// Each cursorPos here stays zero and each line height 0; Unity fills both from its layout.
		/// </summary>
		public UICharInfo[] GetCharactersArray() => new UICharInfo[characterCount];
		public UILineInfo[] GetLinesArray()
		{
			string s = m_text() ?? "";
			if (s.Length == 0) return new UILineInfo[0];
			string[] parts = s.Split('\n');
			var lines = new UILineInfo[parts.Length];
			for (int i = 0, start = 0; i < parts.Length; start += parts[i].Length + 1, i++) lines[i].startCharIdx = start;
			return lines;
		}
	}
}
